/*
 * A transformation between two datums: its type, the datums it goes from and to, and its
 * parameters by the element names of the file it was read from. Parameters named in
 * FilePropertyNames, RtdFileName and CombinedDatumGrid name support files.
 */
using System.Collections.Generic;

namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Datum transformation structure
    /// </summary>
    public class DatumTransformation : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.DatumTransformation;

        /// <summary>
        /// Names of the parameters whose values are support file names.
        /// </summary>
        public static readonly string[] FilePropertyNames = { "GridFileName" };

        /// <summary>
        /// Realization names of a time-dependent transformation, as read; matched to datums on import.
        /// </summary>
        internal string sourceRealization;
        internal string targetRealization;

        /// <summary>
        /// Type of the transformation.
        /// </summary>
        public TransformationType TransformationType { get; set; }

        /// <summary>
        /// ComponentID of the source datum.
        /// </summary>
        public string FromDatumID { get; set; }

        /// <summary>
        /// ComponentID of the target datum.
        /// </summary>
        public string ToDatumID { get; set; }

        /// <summary>
        /// Parameters by name.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Name of the RTD support file, if any.
        /// </summary>
        public string RtdFileName { get; set; }

        /// <summary>
        /// Name of the combined datum grid file, if any.
        /// </summary>
        public string CombinedDatumGrid { get; set; }

        /// <summary>
        /// Where the parameters come from.
        /// </summary>
        public string DataSource { get; set; }

        /// <summary>
        /// Accuracy of the transformation in metres.
        /// </summary>
        public double? TransformationAccuracy { get; set; }
    }
}
