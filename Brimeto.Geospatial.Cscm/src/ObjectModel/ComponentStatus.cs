namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Represents the status of the coordinate system component that is saved in the database.
    /// </summary>
    public enum ComponentStatus
    {
        /// <summary>
        /// The component has been added to the database without being tested.
        /// </summary>
        Added = 1,
        /// <summary>
        /// The component has been added to the database and has been tested
        /// successfully once.
        /// </summary>
        Tested = 2,
        /// <summary>
        /// The component has been built to a release candidate and factory tested.
        /// </summary>
        Released = 3
#pragma warning disable 1591
    }
#pragma warning restore 1591
}
