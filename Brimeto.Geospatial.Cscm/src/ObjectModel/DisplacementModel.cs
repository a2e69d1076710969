/*
 * A displacement model of a dynamic datum: its type, its file and the epochs it covers.
 */
namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Displacement model structure
    /// </summary>
    public class DisplacementModel : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.DisplacementModel;

        /// <summary>
        /// Type of the model.
        /// </summary>
        public DisplacementType DisplacementType { get; set; }

        /// <summary>
        /// Name of the model's file, relative to the geodata files.
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// First epoch covered, as a decimal year.
        /// </summary>
        public double? MinEpoch { get; set; }

        /// <summary>
        /// Last epoch covered, as a decimal year.
        /// </summary>
        public double? MaxEpoch { get; set; }
    }
}
