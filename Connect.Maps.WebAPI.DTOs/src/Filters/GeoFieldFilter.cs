/*
 * Declares the filterable and sortable fields of a form field list request. The constructor hands
 * GeoFilterBase the member names that EnumX.FilterByAttribute selects for FilterAttribute. These
 * are computed once into a shared array, so SupportedFields holds names such as "FieldType"
 * spelled exactly as in Fields.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoFieldFilter : GeoFilterBase
    {
        public GeoFieldFilter() : base(FieldNames)
        {
        }

        /// <summary>
        /// ToArray materializes the list once per type instead of rerunning the query for each new
        /// filter.
        /// </summary>
        private static readonly IReadOnlyCollection<string> FieldNames = EnumX
            .FilterByAttribute<Fields, FilterAttribute>()
            .Select(f => f.ToString())
            .ToArray();

        public enum Fields
        {
            [Id, Filter, SortBy]
            Id,

            [Filter, SortBy]
            CreatedUtc,

            [Filter, SortBy]
            UpdatedUtc,

            [Filter, SortBy]
            Uuid,

            [Filter, SortBy]
            FieldType,

            [Filter, SortBy]
            IsDefault,

            [Id, Filter, SortBy]
            CreatedBy,

            [Id, Filter, SortBy]
            UpdatedBy,

            [Filter, SortBy]
            FieldCategory,

            [Filter, SortBy]
            Category,

            [Filter, SortBy]
            Subcategory,

            /// <summary>
            /// ApplicationId and IsLayoutSchemaNotNull carry Filter without SortBy; every other
            /// member carries both.
            /// </summary>
            [Id, Filter]
            ApplicationId,

            [Filter]
            IsLayoutSchemaNotNull
        }
    }
}
