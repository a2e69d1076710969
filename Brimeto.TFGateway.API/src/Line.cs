/*
 * A line as an array of positions, each itself a double array; Type is always GeometryType.Line.
 */
namespace Brimeto.TFGateway.API
{
    public class Line : Geometry
    {
        public override GeometryType Type
        {
            get
            {
                return GeometryType.Line;
            }
        }

        public double[][] Coordinates
        {
            set; get;
        }
    }
}
