/*
 * Mutable point in degrees used for polygon vertices and containment tests; values are never
 * range-checked.
 */
namespace Brimeto.Geospatial.Cscm
{
    public class LatLon
    {
        /// <summary>
        /// Latitude measured in degrees
        /// </summary>
        public double Lat { get; set; }

        /// <summary>
        /// Longitude measured in degrees
        /// </summary>
        public double Lon { get; set; }

    }
}
