using System;

namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Represents the filter for the components
    /// </summary>
    [Flags]
    public enum ComponentScope
    {
        /// <summary>
        /// The none
        /// </summary>
        None = 0x000,
        /// <summary>
        /// If flag set, will limit components to the geospatial position context.
        /// </summary>
        Geospatial_Positions = 0x0001,
        /// <summary>
        /// If flag set, will limit components to the geospatial map context.
        /// </summary>
        Geospatial_Maps = 0x0002,
        /// <summary>
        /// Both contexts: a global component passes either scope filter.
        /// </summary>
        Global = Geospatial_Positions | Geospatial_Maps
#pragma warning disable 1591
    }
#pragma warning restore 1591
}
