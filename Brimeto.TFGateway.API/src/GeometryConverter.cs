/*
 * Reads a Geometry from JSON: the "type" value (a number or a name) goes to Geometry.Create, which
 * picks Point, Line or Area, and the serializer then fills that instance. Writing is left to the
 * serializer, which writes the concrete class with its Type.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimeto.TFGateway.API
{
    public class GeometryConverter : JsonConverter
    {
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override bool CanConvert(Type objectType)
        {
            return typeof(Geometry).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            var obj = JObject.Load(reader);
            var type = obj.GetValue("type", StringComparison.OrdinalIgnoreCase);
            var result = Geometry.Create(type.ToObject<GeometryType>(serializer));
            serializer.Populate(obj.CreateReader(), result);
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
