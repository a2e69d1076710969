/*
 * Carries the same WGS84 bounding box and zoom-level string as CacheMapBounds, plus a name and a
 * job token.
 */
using System.ComponentModel.DataAnnotations;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoMapCacheBody
    {
        public string Name { get; set; }
        public double wgs84LatitudeNorth { get; set; }
        public double wgs84LatitudeSouth { get; set; }
        public double wgs84LongitudeEast { get; set; }
        public double wgs84LongitudeWest { get; set; }
        public string ZoomLevel { get; set; }
        public string JobToken { get; set; }
    }
}
