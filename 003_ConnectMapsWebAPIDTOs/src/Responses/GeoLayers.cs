using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.GeoServicesREST;
using Connect.Maps.WebAPI.DTOs.Symbology;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoLayers : GeoResourceList<GeoLayer>
    {
    }
}
