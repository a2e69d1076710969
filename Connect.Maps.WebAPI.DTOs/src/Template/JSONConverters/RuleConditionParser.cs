/*
 * Converts rule conditions to and from JSON by dispatching on RuleConditionType to one of six
 * concrete condition classes. Formatting writes indented camelCase JSON with enums as strings.
 * Parsing first reads only the type property, then deserializes the whole string again as the
 * matching class with default settings. That round trip works because Json.NET matches property
 * names case-insensitively and accepts enum names by default. Both directions throw
 * ArgumentException for a type value outside the six handled cases.
 */
using System;
using System.Collections.Generic;
using Connect.Maps.WebAPI.DTOs.Template.Rule;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Connect.Maps.WebAPI.DTOs.Template.JSONConverters
{
    public static class RuleConditionParser
    {
        public static string FormatRuleCondition(RuleConditionBase ruleConditionBase)
        {
            // The settings are rebuilt on every call. StringEnumConverter writes Type as a name,
            // e.g. "Text" rather than its number.
            var serializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Converters = new List<JsonConverter> { new StringEnumConverter() }
            };

            // Naming the concrete class as the serialization type makes Json.NET use that class's
            // contract for an argument declared as the base type.
            switch (ruleConditionBase.Type)
            {
                case RuleConditionType.Other:
                    return JsonConvert.SerializeObject(ruleConditionBase, typeof(OtherRuleCondition), serializerSettings);
                case RuleConditionType.Text:
                    return JsonConvert.SerializeObject(ruleConditionBase, typeof(TextRuleCondition), serializerSettings);
                case RuleConditionType.Number:
                    return JsonConvert.SerializeObject(ruleConditionBase, typeof(NumberRuleCondition), serializerSettings);
                case RuleConditionType.YesNo:
                    return JsonConvert.SerializeObject(ruleConditionBase, typeof(YesNoRuleCondition), serializerSettings);
                case RuleConditionType.Date:
                    return JsonConvert.SerializeObject(ruleConditionBase, typeof(DateRuleCondition), serializerSettings);
                case RuleConditionType.Choice:
                    return JsonConvert.SerializeObject(ruleConditionBase, typeof(ChoiceRuleCondition), serializerSettings);
                default:
                    throw new ArgumentException($"Unknown RuleCondition Type found: {ruleConditionBase.Type}");
            }
        }

        public static RuleConditionBase ParseRuleCondition(string strVal)
        {
            // JObject.Parse throws on text that is not a JSON object, before any type dispatch.
            var parsed = JObject.Parse(strVal);
            // Accepts either "Type" or "type" as the key, preferring "Type" when both exist.
            // GetRequired throws if the chosen key is missing or blank. Example: {"type":"Number"}
            // has no "Type", so "type" is read and gives RuleConditionType.Number.
            var type = parsed.GetRequired<RuleConditionType>(parsed["Type"] != null ? "Type" : "type");

            switch (type)
            {
                case RuleConditionType.Other:
                    // The same text is parsed a second time here, now into the concrete class, so
                    // all of its properties are filled.
                    return JsonConvert.DeserializeObject<OtherRuleCondition>(strVal);
                case RuleConditionType.Text:
                    return JsonConvert.DeserializeObject<TextRuleCondition>(strVal);
                case RuleConditionType.Number:
                    return JsonConvert.DeserializeObject<NumberRuleCondition>(strVal);
                case RuleConditionType.YesNo:
                    return JsonConvert.DeserializeObject<YesNoRuleCondition>(strVal);
                case RuleConditionType.Date:
                    return JsonConvert.DeserializeObject<DateRuleCondition>(strVal);
                case RuleConditionType.Choice:
                    return JsonConvert.DeserializeObject<ChoiceRuleCondition>(strVal);
                default:
                    throw new ArgumentException($"Unknown RuleCondition Type found: {type}");
            }
        }
    }
}
