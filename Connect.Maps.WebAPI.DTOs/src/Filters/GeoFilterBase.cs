/*
 * Common base for the list filters. Each subclass fixes its supported field names through the
 * protected constructor, while Tokens and AvailableFields stay settable for each request.
 */
using System.Collections.Generic;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public abstract class GeoFilterBase
    {
        protected GeoFilterBase(IReadOnlyCollection<string> supportedFields)
        {
            SupportedFields = supportedFields;
        }
        public GeoExpressionTokens Tokens { get; set; }
        public string[] AvailableFields { get; set; }
        public IReadOnlyCollection<string> SupportedFields { get; }
    }
}
