/*
 * A tectonic plate, read from its boundary polygon file; its extents name the area of interest
 * that holds the polygon.
 */
namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Tectonic plate structure
    /// </summary>
    public class TectonicPlate : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.TectonicPlate;

        /// <summary>
        /// Name of the plate's polygon file.
        /// </summary>
        public string FileName { get; set; }
    }
}
