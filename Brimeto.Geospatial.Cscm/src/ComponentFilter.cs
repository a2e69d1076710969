using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm
{
    /// <summary>
    /// Filters to apply to the component search
    /// </summary>
    public class ComponentFilter
    {
        /// <summary>
        /// Scope of filtering
        /// </summary>
        public ComponentScope? ComponentScope { get; set; }
        /// <summary>
        /// Status filter
        /// </summary>
        public ComponentStatus? ComponentStatus { get; set; }
        /// <summary>
        /// Location
        /// </summary>
        public LatLon LatLon { get; set; }
    }
}
