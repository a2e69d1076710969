/*
 * Converts field models and rule conditions to and from JSON. Each FieldType value is paired with
 * one model class, and Autofield is split further by AutoFieldModelType. FormatFieldModel and
 * ParseFieldModel use the same pairs, so text written by one reads back into the same class
 * through the other. RuleConditionConverter hands RuleConditionBase values to RuleConditionParser
 * as JSON text, in both directions.
 */
using Connect.Maps.WebAPI.DTOs.Template.Rule;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Connect.Maps.WebAPI.DTOs.Template.JSONConverters
{
    /// <summary>
    /// Static class for parsing field models
    /// </summary>
    public static class FieldModelParser
    {
        /// <summary>
        /// Convert field model to JSON
        /// </summary>
        /// <param name="fieldModelBase">field model of any type</param>
        /// <returns></returns>
        public static string FormatFieldModel(FieldModelBase fieldModelBase)
        {
            // These settings are built on every call. They indent the output, write property names
            // in camelCase (so Type is written as "type") and write enums as their names rather
            // than numbers.
            var settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(),
                Converters =
                {
                    new Newtonsoft.Json.Converters.StringEnumConverter()
                }
            };

            // Each case passes the model class paired with its FieldType. A Type with no case
            // falls to the default and throws an ArgumentException naming that value.
            switch (fieldModelBase.Type)
            {
                case FieldType.Text:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(TextFieldModel), settings);
                case FieldType.Number:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(NumberFieldModel), settings);
                case FieldType.YesNo:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(YesNoFieldModel), settings);
                case FieldType.Date:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(DateFieldModel), settings);
                case FieldType.Choice:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(ChoiceFieldModel), settings);
                case FieldType.Image:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(ImageFieldModel), settings);
                case FieldType.Signature:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(SignatureFieldModel), settings);
                case FieldType.PageHeader:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(PageHeaderModel), settings);
                case FieldType.Autofield:
                    // The "as" cast yields null when the object is not an AutoFieldModel, so
                    // reading ModelType then throws a NullReferenceException rather than the
                    // ArgumentException below.
                    var autoFieldType = (fieldModelBase as AutoFieldModel).ModelType;

                    // CreationDateTime and UpdateDateTime pair with DateTimeAutoFieldModel, the
                    // four measure kinds with MeasureAutoFieldModel and Increment with
                    // IncrementAutoFieldModel. Any other ModelType is written as a plain
                    // AutoFieldModel. The grouping matches ParseFieldModel's.
                    if(autoFieldType == AutoFieldModelType.CreationDateTime || autoFieldType == AutoFieldModelType.UpdateDateTime)
                    {
                        return JsonConvert.SerializeObject(fieldModelBase, typeof(DateTimeAutoFieldModel), settings);
                    }
                    else if (autoFieldType == AutoFieldModelType.EstimatedAccuracy ||
                        autoFieldType == AutoFieldModelType.GeometryLength ||
                        autoFieldType == AutoFieldModelType.GeometryArea ||
                        autoFieldType == AutoFieldModelType.EstimatedVerticalPrecision)
                    {
                        return JsonConvert.SerializeObject(fieldModelBase, typeof(MeasureAutoFieldModel), settings);
                    }
                    else if (autoFieldType == AutoFieldModelType.Increment)
                    {
                        return JsonConvert.SerializeObject(fieldModelBase, typeof(IncrementAutoFieldModel), settings);
                    }
                    else
                    {
                        return JsonConvert.SerializeObject(fieldModelBase as AutoFieldModel, settings);
                    }
                case FieldType.CustomField:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(CustomFieldModel), settings);
                case FieldType.Barcode:
                    return JsonConvert.SerializeObject(fieldModelBase, typeof(BarcodeFieldModel), settings);
                default:
                    throw new ArgumentException($"Unknown Field Type found: {fieldModelBase.Type}");
            }
        }
        /// <summary>
        /// Convert JSON to a field model
        /// </summary>
        /// <param name="bag">json object of field model</param>
        /// <returns></returns>
        public static FieldModelBase ParseFieldModel(JObject bag)
        {
            // The JObject indexer is case-sensitive, so "Type" is tried first and "type"
            // otherwise. This accepts both PascalCase input and the camelCase "type" that
            // FormatFieldModel writes.
            var fieldType = TemplateParsingHelpers.GetRequired<FieldType>(bag, bag[nameof(FieldModelBase.Type)] != null
                ? nameof(FieldModelBase.Type)
                : "type");
            // ToObject uses a default serializer, not the camelCase settings above. Newtonsoft
            // falls back to case-insensitive property matching on read, so camelCase keys still
            // bind to the PascalCase properties.
            switch (fieldType)
            {
                case FieldType.Text:
                    return bag.ToObject<TextFieldModel>();
                case FieldType.Number:
                    return bag.ToObject<NumberFieldModel>();
                case FieldType.YesNo:
                    return bag.ToObject<YesNoFieldModel>();
                case FieldType.Date:
                    return bag.ToObject<DateFieldModel>();
                case FieldType.Choice:
                    return bag.ToObject<ChoiceFieldModel>();
                case FieldType.Image:
                    return bag.ToObject<ImageFieldModel>();
                case FieldType.Signature:
                    return bag.ToObject<SignatureFieldModel>();
                case FieldType.PageHeader:
                    return bag.ToObject<PageHeaderModel>();
                case FieldType.Autofield:
                    // Same fallback as for Type: "ModelType" is used when present, and "modelType"
                    // otherwise.
                    var autoFieldType = TemplateParsingHelpers.GetRequired<AutoFieldModelType>(bag, bag[nameof(AutoFieldModel.ModelType)] != null
                        ? nameof(AutoFieldModel.ModelType)
                        : "modelType");
                    if (autoFieldType == AutoFieldModelType.CreationDateTime || autoFieldType == AutoFieldModelType.UpdateDateTime)
                    {
                        return bag.ToObject<DateTimeAutoFieldModel>();
                    }
                    else if (autoFieldType == AutoFieldModelType.EstimatedAccuracy ||
                            autoFieldType == AutoFieldModelType.GeometryLength ||
                            autoFieldType == AutoFieldModelType.GeometryArea ||
                            autoFieldType == AutoFieldModelType.EstimatedVerticalPrecision)
                    {
                        return bag.ToObject<MeasureAutoFieldModel>();
                    }
                    else if (autoFieldType == AutoFieldModelType.Increment)
                    {
                        return bag.ToObject<IncrementAutoFieldModel>();
                    }
                    else
                    {
                        // Any ModelType outside the three groups above reads as the base
                        // AutoFieldModel, mirroring the last branch of FormatFieldModel.
                        return bag.ToObject<AutoFieldModel>();
                    }
                case FieldType.CustomField:
                    return bag.ToObject<CustomFieldModel>();
                case FieldType.Barcode:
                    return bag.ToObject<BarcodeFieldModel>();
                default:
                    // A FieldType with no case here throws an ArgumentException naming the value,
                    // just as on the writing side.
                    throw new ArgumentException($"Unknown Field Type found: {fieldType}");
            }

        }
    }
      
    /// <summary>
    /// JSON converter for RuleConditionBase types.
    /// </summary>
    public class RuleConditionConverter : JsonConverter
    {
        /// <summary>
        /// With both CanWrite and CanRead true, this converter handles writing as well as reading,
        /// unlike the Construction and Geometry converters, which leave writing to the serializer.
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Matches RuleConditionBase and every type derived from it, so any member typed as a
        /// subclass is routed through RuleConditionParser too.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(RuleConditionBase).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {

            // A JSON null becomes a null condition without calling the parser. The reader then
            // stays on the null token.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // The whole object is loaded, which moves the reader past it, and turned back into
            // text because the parser takes a JSON string.
            var rawJson = JObject.Load(reader).ToString();

            return RuleConditionParser.ParseRuleCondition(rawJson);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value != null)
            {
                // WriteRawValue copies the string from FormatRuleCondition unchanged, so that
                // string must be one complete JSON value. The serializer's own settings, such as
                // casing, are not applied to it.
                writer.WriteRawValue(RuleConditionParser.FormatRuleCondition((RuleConditionBase)value));
                writer.Flush();
            }
            else
            {
                // A null value is written as JSON null, which ReadJson turns back into null.
                writer.WriteNull();
            }

        }
    }
}
