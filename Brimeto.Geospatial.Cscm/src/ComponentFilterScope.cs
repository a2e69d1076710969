/*
 * Sets a filter on a component service for the lifetime of the scope and clears it to null when
 * the scope is disposed.
 */
using System;

namespace Brimeto.Geospatial.Cscm
{
    /// <summary>
    /// Component Filter Scope class.  
    /// </summary>
    public sealed class ComponentFilterScope : IDisposable
    {
        private readonly IComponentService componentService;

        /// <summary>
        /// Constructor
        /// </summary>
        public ComponentFilterScope(IComponentService componentService, ComponentFilter filter)
        {
            this.componentService = componentService;
            // This replaces any filter the service already held.
            this.componentService.ComponentFilter = filter;
        }

        /// <summary>
        /// Disposer
        /// </summary>
        public void Dispose()
        {
            // Sets null rather than restoring any earlier filter.
            componentService.ComponentFilter = null;
        }
    }
}
