/*
 * Four doubles for north and south latitude and east and west longitude; nothing here checks their
 * order.
 */
namespace Brimeto.TFGateway.API
{
    public class ProjectBounds
    {
        public double LatitudeNorth
        {
            set; get;
        }

        public double LatitudeSouth
        {
            set; get;
        }

        public double LongitudeEast
        {
            set; get;
        }

        public double LongitudeWest
        {
            set; get;
        }
    }
 }
