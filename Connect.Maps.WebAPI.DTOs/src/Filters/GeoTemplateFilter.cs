/*
 * Declares the template fields a list request may filter and sort by. The constructor passes
 * GeoFilterBase the names that EnumX.FilterByAttribute yields for FilterAttribute, built once into
 * a shared static array.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoTemplateFilter : GeoFilterBase
    {
        public GeoTemplateFilter() : base(FieldNames)
        {
        }

        /// <summary>
        /// Computed once per type, and every instance shares it.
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

            /// <summary>
            /// IsDeleted is tagged SortBy only, whereas WorkspaceId and IsPublished are tagged
            /// Filter without SortBy.
            /// </summary>
            [SortBy]
            IsDeleted,

            [Filter, SortBy]
            SeriesId,

            [Filter, SortBy]
            Version,

            [Filter, SortBy]
            Name,

            [Filter, SortBy]
            GeometryType,

            [Filter, SortBy]
            LockedSchema,

            [Id, Filter]
            WorkspaceId,

            [Filter]
            IsPublished
        }
    }
}
