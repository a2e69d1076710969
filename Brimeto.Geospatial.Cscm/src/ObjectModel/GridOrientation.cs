namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Describes the quadrant that defines the grid. Grid Orientation
    /// is relative to the center of projection, also refered to as origin.
    /// Origin is at (0,0) only if False Easting and False Northing are both 0.
    /// </summary>
    public enum GridOrientation
    {
        /// <summary>
        /// Identifies that easting is in the NE quadrant.
        /// </summary>
        IncreasingNorthEast = 0,

        /// <summary>
        /// Identifies that easting is in the NW quadrant.
        /// </summary>
        IncreasingNorthWest = 1,

        /// <summary>
        /// Identifies that easting is in the SE quadrant.
        /// </summary>
        IncreasingSouthEast = 2,

        /// <summary>
        /// Identifies that easting is in the SW quadrant.
        /// </summary>
        IncreasingSouthWest = 3
    }
}
