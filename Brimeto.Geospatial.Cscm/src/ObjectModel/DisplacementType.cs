namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Types of displacement models.
    /// </summary>
    public enum DisplacementType
    {
        /// <summary>
        /// Unknown displacement type.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Tectonic based plate displacement model.
        /// </summary>
        Tectonic,

        /// <summary>
        /// Local deformation model.
        /// </summary>
        Local
    }
}
