/*
 * Json.NET converter for FieldModelBase and its subclasses. Reading loads the JSON object and
 * hands it to FieldModelParser.ParseFieldModel. Writing emits the text from
 * FieldModelParser.FormatFieldModel unchanged. A null maps to null in both directions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Connect.Maps.WebAPI.DTOs.Template.JSONConverters
{
    public class TemplateFieldModelConverter : JsonConverter
    {
        public override bool CanWrite => true;
        public override bool CanRead => true;

        public override bool CanConvert(Type objectType)
        {
            return typeof(FieldModelBase).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null returns early, because JObject.Load would throw on a token that is not
            // an object.
            if (reader.TokenType == JsonToken.Null)
                return null;

            var parsed = JObject.Load(reader);
            return FieldModelParser.ParseFieldModel(parsed);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value != null)
            {
                // WriteRawValue inserts the formatter's text as-is, so the outer serializer's
                // casing and indentation settings do not apply inside it.
                writer.WriteRawValue(FieldModelParser.FormatFieldModel((FieldModelBase)value));
                writer.Flush();
            }
            else
            {
                writer.WriteNull();
            }
        }
    }
}
