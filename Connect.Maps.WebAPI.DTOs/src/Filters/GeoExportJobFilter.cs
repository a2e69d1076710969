/*
 * Lists the fields an export job list request may filter on; every member carries Filter and none
 * carries SortBy. FieldNames is computed once per type through EnumX.FilterByAttribute, turned
 * into strings and passed to GeoFilterBase by the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoExportJobFilter : GeoFilterBase
    {
        public GeoExportJobFilter() : base(FieldNames)
        {
        }

        /// <summary>
        /// Static initialization finishes before the constructor reads this field, so every
        /// instance shares the same array.
        /// </summary>
        private static readonly IReadOnlyCollection<string> FieldNames = EnumX
            .FilterByAttribute<Fields, FilterAttribute>()
            .Select(f => f.ToString())
            .ToArray();

        public enum Fields
        {
            [Id, Filter]
            Id,

            [Filter]
            CreatedUtc,

            [Filter]
            UpdatedUtc,

            [Filter]
            IsDeleted,

            [Filter]
            JobToken,

            [Filter]
            Crs,

            [Filter]
            ExpiryDateUtc,

            [Id, Filter]
            UserId,

            [Filter]
            SystemType
        }
    }
}
