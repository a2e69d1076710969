namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Angular units of measure
    /// </summary>
    public enum AngularUnit
    {
        /// <summary>
        /// Angular unit for degrees.
        /// </summary>
        Degree = 9102,

        /// <summary>
        /// Angular unit for gradian.
        /// </summary>
        Grad = 9105,

        /// <summary>
        /// Angular unit for radians.
        /// </summary>
        Radian = 9109
    }
}
