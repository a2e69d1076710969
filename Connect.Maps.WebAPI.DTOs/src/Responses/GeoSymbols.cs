/*
 * Symbol response shapes with name, category, a symbol type and free-form Json.NET JObject
 * properties, plus their generic list.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using Newtonsoft.Json.Linq;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoSymbol : GeoResource
    {
        public string Name { get; set; }
        public string Category { get; set; }
        public GeoSymbolType Type { get; set; }
        public JObject Properties { get; set; }
    }

    public class GeoSymbols : GeoResourceList<GeoSymbol>
    {
    }
}
