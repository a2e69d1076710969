/*
 * A geoid component: a grid file of geoid heights, whose header gives the extents.
 */
namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Geoid structure
    /// </summary>
    public class Geoid : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.Geoid;

        /// <summary>
        /// Name of the geoid grid file, relative to the geodata files.
        /// </summary>
        public string GridFileName { get; set; }
    }
}
