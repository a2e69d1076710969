namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Types of labeling authorities
    /// </summary>
    public enum Authority
    {
        /// <summary>
        /// Component is labeled with a Brimeto code.
        /// </summary>
        Brimeto,

        /// <summary>
        /// Component is labeled with an ESRI code.
        /// </summary>
        ESRI,

        /// <summary>
        /// Component is labeled with an EPSG code.
        /// </summary>
        EPSG,

        /// <summary>
        /// Component is labeled with an ISO code.
        /// </summary>
        ISO,

        /// <summary>
        /// Component is labeled with a PeterBird code.
        /// </summary>
        PeterBird,

        /// <summary>
        /// Component is labeled using the FME codes.
        /// </summary>
        FME,

        /// <summary>
        /// Component is labeled using the ESRI WKT naming convention.
        /// </summary>
        ESRI_WKT,

        /// <summary>
        /// Component is labeled using the OGC WKT naming convention.
        /// </summary>
        OGC_WKT
    }
}
