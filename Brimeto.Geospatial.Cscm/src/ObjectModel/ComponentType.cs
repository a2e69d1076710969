namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Types of components expressible in the model.
    /// </summary>
    public enum ComponentType
    {
        /// <summary>
        /// No component type was specified. This often means a component search failed.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Component type for ellipsoids.
        /// </summary>
        Ellipsoid = 1,

        /// <summary>
        /// Component type for geoids.
        /// </summary>
        Geoid,

        /// <summary>
        /// Component type for datums.
        /// </summary>
        Datum,

        /// <summary>
        /// Component type for datum transformations.
        /// </summary>
        DatumTransformation,

        /// <summary>
        /// Component type for zone groups.
        /// </summary>
        ZoneGroup,

        /// <summary>
        /// Component type for zones.
        /// </summary>
        Zone,

        /// <summary>
        /// Component type for displacement models.
        /// </summary>
        DisplacementModel,
        
        /// <summary>
        /// Component type for tectonic plates.
        /// </summary>
        TectonicPlate,
        
        /// <summary>
        /// Component type for coordinate systems.
        /// </summary>
        CoordinateSystem,
        /// <summary>
        /// Component type for geographic 2D coordinate systems.
        /// </summary>
        GeographicCS = 11,

        /// <summary>
        /// Component type for geographic 3D coordinate systems' vertical component.
        /// </summary>
        VerticalDatum = 12,

        /// <summary>
        /// Component type for geographic 3D coordinate systems.
        /// </summary>
        VerticalCS = 13,

        /// <summary>
        /// Component type for geographic 3D coordinate systems.
        /// </summary>
        CompoundedCS = 14
    }
}
