/*
 * A position on WGS 84: latitude and longitude in degrees and the height.
 */
namespace Brimeto.TFGateway.API
{
    public class Wgs84Position
    {
        public double Latitude
        {
            set; get;
        }

        public double Longitude
        {
            set; get;
        }

        public double Height
        {
            set; get;
        }
    }
}
