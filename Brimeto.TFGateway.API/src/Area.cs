/*
 * An area as an array of position lists, nested three levels deep; Type is always
 * GeometryType.Area.
 */
namespace Brimeto.TFGateway.API
{
    public class Area : Geometry
    {
        public override GeometryType Type
        {
            get
            {
                return GeometryType.Area;
            }
        }

        public double[][][] Coordinates
        {
            set; get;
        }
    }
}
