/*
 * Extension that reads a required JSON property as a typed value, failing when it is missing or
 * blank.
 */
using Newtonsoft.Json.Linq;
using System;

namespace Connect.Maps.WebAPI.DTOs.Template.JSONConverters
{
    public static class TemplateParsingHelpers
    {
        public static T GetRequired<T>(this JObject bag, string propertyName)
        {
            // The string cast catches missing, JSON null and empty values, e.g. "" throws. An
            // object or array token makes the cast itself throw instead.
            if (bag[propertyName] == null || string.IsNullOrEmpty((string)bag[propertyName]))
            {
                throw new Exception($"Required field '{propertyName}' is missing or blank");
            }
            return bag[propertyName].ToObject<T>();
        }
    }
}
