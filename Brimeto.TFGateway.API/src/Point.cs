/*
 * A single position as a flat array of doubles; Type is always GeometryType.Point.
 */
namespace Brimeto.TFGateway.API
{
    public class Point : Geometry
    {
        public override GeometryType Type
        {
            get
            {
                return GeometryType.Point;
            }
        }

        public double[] Coordinates
        {
            set; get;
        }
    }
}
