/*
 * Reads a Construction from JSON: the "constructionType" value goes to Construction.Create, by name
 * when it is a string and by value when it is a number, and the serializer then fills that
 * instance, nested constructions included. Writing is left to the serializer.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brimeto.TFGateway.API
{
    public class ConstructionConverter : JsonConverter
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
            return typeof(Construction).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null) return null;

            var obj = JObject.Load(reader);
            var type = obj.GetValue("constructionType", StringComparison.OrdinalIgnoreCase);
            var result = type.Type == JTokenType.String
                ? Construction.Create(type.Value<string>())
                : Construction.Create(type.ToObject<ConstructionType>(serializer));
            serializer.Populate(obj.CreateReader(), result);
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
