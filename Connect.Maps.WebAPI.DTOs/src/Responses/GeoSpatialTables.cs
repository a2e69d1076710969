/*
 * A named table response listing spatial entities, each holding one untyped row object.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoSpatialEntity : GeoResource
    {
        public object Row { get; set; }
    }

    public class GeoSpatialTable : GeoResourceList<GeoSpatialEntity>
    {
        public string Name { get; set; }
    }
}
