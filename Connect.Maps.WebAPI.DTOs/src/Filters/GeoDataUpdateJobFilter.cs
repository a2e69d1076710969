/*
 * Describes the fields a data-update job list request may use, tagging each Fields member with Id,
 * Filter and SortBy attributes. The constructor hands GeoFilterBase the names that
 * EnumX.FilterByAttribute returns for FilterAttribute, built once into a static array.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;
using Connect.Maps.Utilities.Extensions;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoDataUpdateJobFilter : GeoFilterBase
    {
        public GeoDataUpdateJobFilter() : base(FieldNames)
        {
        }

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
            /// IsDeleted is tagged SortBy only, while every other member also carries Filter.
            /// </summary>
            [SortBy]
            IsDeleted,

            [Id, Filter, SortBy]
            TodoId,

            [Filter, SortBy]
            Uuid,

            [Id, Filter]
            WorkspaceId,

            [Filter]
            HasReturnedJob,

            [Id, Filter]
            ReturnedUserId
        }
    }
}
