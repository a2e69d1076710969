/*
 * A zone: one projection of a zone group, with its units, its default datum, transformation and
 * geoid, and its projection parameters by the element names of the file it was read from.
 * Parameters named in FilePropertyNames and SnakeGridFile name support files.
 */
using System.Collections.Generic;

namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Zone structure
    /// </summary>
    public class Zone : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.Zone;

        /// <summary>
        /// Names of the parameters whose values are support file names.
        /// </summary>
        public static readonly string[] FilePropertyNames = { "GridFileName" };

        /// <summary>
        /// ComponentID of the zone group.
        /// </summary>
        public string ZoneGroupID { get; set; }

        /// <summary>
        /// Projection of the zone.
        /// </summary>
        public ProjectionType ProjectionType { get; set; }

        /// <summary>
        /// Are azimuths measured from south?
        /// </summary>
        public bool SouthAzimuth { get; set; }

        /// <summary>
        /// Quadrant in which grid coordinates increase.
        /// </summary>
        public GridOrientation GridOrientation { get; set; }

        /// <summary>
        /// Unit of horizontal coordinates.
        /// </summary>
        public LinearUnit HorizontalUnits { get; set; }

        /// <summary>
        /// Unit of heights.
        /// </summary>
        public LinearUnit VerticalUnits { get; set; }

        /// <summary>
        /// ComponentID of the default datum.
        /// </summary>
        public string DefaultDatumID { get; set; }

        /// <summary>
        /// ComponentID of the default datum transformation.
        /// </summary>
        public string DefaultDatumTransformationID { get; set; }

        /// <summary>
        /// ComponentID of the default geoid.
        /// </summary>
        public string DefaultGeoidID { get; set; }

        /// <summary>
        /// Projection parameters by name.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Name of the snake grid file, if any.
        /// </summary>
        public string SnakeGridFile { get; set; }
    }
}
