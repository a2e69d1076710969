/*
 * Serializes payloads such as GeoError with the settings of the other converters here: camelCase
 * property names and enum names as text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Connect.Maps.Utilities
{
    public class JsonSerializerUtility
    {
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            Converters = new List<JsonConverter> { new StringEnumConverter() }
        };

        public string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        public JToken ToJToken(object value)
        {
            return value == null ? null : JToken.FromObject(value, JsonSerializer.Create(_settings));
        }
    }
}
