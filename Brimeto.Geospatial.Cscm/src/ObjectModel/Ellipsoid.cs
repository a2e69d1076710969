/*
 * An ellipsoid component, given by its two semi-axes in metres.
 */
namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Ellipsoid structure
    /// </summary>
    public class Ellipsoid : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.Ellipsoid;

        /// <summary>
        /// Semi-major axis in metres.
        /// </summary>
        public decimal SemiMajorAxis { get; set; }

        /// <summary>
        /// Semi-minor axis in metres.
        /// </summary>
        public decimal SemiMinorAxis { get; set; }
    }
}
