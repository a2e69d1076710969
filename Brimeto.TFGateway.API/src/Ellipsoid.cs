/*
 * An ellipsoid with name, id and axis lengths held as decimal rather than double, so decimal
 * digits are kept exactly within decimal's precision.
 */
namespace Brimeto.TFGateway.API
{
    public class Ellipsoid
    {
        public string EllipsoidName
        {
            get; set;
        }

        public string EllipsoidId
        {
            get; set;
        }

        public decimal SemiMajorAxis
        {
            set; get;
        }

        public decimal SemiMinorAxis
        {
            set; get;
        }
    }
}
