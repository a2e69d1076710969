namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Types of projections.
    /// </summary>
    /// <remarks>Source of projection name is EPSG ProjectionMethodCode</remarks>
    public enum ProjectionType
    {
        /// <summary>
        /// Projection type cannot be determined.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// General Transverse Mercator (UTM, GK, TM, TWD67)
        /// </summary>
        TransverseMercator = 1,

        /// <summary>
        /// Grid shift (RT90)
        /// </summary>
        ProjectionGrid,

        /// <summary>
        /// Obsolete
        /// </summary>
        Lambert1Parallel,

        /// <summary>
        /// Oblique Conical Conformal (GnomonicFansBelt, Lambert Conformal Conic, Oblique Stereographic Belt)
        /// </summary>
        Lambert2Parallel,

        /// <summary>
        /// Stereographic (LaborDangous, LaborAtlas, UrbanSubdiv)
        /// </summary>
        StereographicDouble,

        /// <summary>
        /// Skew Mercator
        /// </summary>
        ObliqueMercatorAngle,

        /// <summary>
        /// Twin Satellite Doppler (TransitMercator)
        /// </summary>
        ObliqueMercatorTwoPoints,

        /// <summary>
        /// ObliqueConformalCylindrical
        /// </summary>
        ObliqueConformalCylindrical,

        /// <summary>
        /// Polar Stereographic
        /// </summary>
        PolarStereographic,

        /// <summary>
        /// Rijksdriehoek
        /// </summary>
        RDStereographic,

        /// <summary>
        /// Obsolete
        /// </summary>
        AlbersEqualAreaConic,

        /// <summary>
        /// OS South(?)-Modified Hotine (Krovak)
        /// </summary>
        Krovak,

        /// <summary>
        /// CassiniSoldner
        /// </summary>
        CassiniSoldner,

        /// <summary>
        /// Modified Stereographic (HungarianEOV)
        /// </summary>
        HungarianEOV,

        /// <summary>
        /// Transverse Mercator, Customized
        /// </summary>
        NewZealandMapGrid,

        /// <summary>
        /// Oblique Stereographic
        /// </summary>
        UnitedKingdomNationalGrid,

        /// <summary>
        /// Snake Grid
        /// </summary>
        SnakeGrid,
    }
}
