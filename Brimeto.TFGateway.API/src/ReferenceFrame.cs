/*
 * A datum given by name and id, with an optional epoch and its ellipsoid.
 */
namespace Brimeto.TFGateway.API
{
    public class ReferenceFrame
    {
        /// <summary>
        /// A compile-time constant, so Json.NET does not serialize it.
        /// </summary>
        public const double AnyEpoch = 0.0;

        public string DatumName
        {
            set; get;
        }

        public string DatumId
        {
            set; get;
        }

        /// <summary>
        /// Nullable, so an absent epoch stays distinct from 0.0.
        /// </summary>
        public double? Epoch
        {
            set; get;
        }

        public Ellipsoid Ellipsoid
        {
            set; get;
        }
    }
}
