/*
 * Lists the map cache fields a list request may filter on; every member is tagged Filter and none
 * SortBy. The constructor passes GeoFilterBase the names that EnumX.FilterByAttribute returns for
 * FilterAttribute, computed once into a static array.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;
using Connect.Maps.Utilities.Extensions;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoMapCacheFilter : GeoFilterBase
    {
        public GeoMapCacheFilter() : base(FieldNames)
        {
        }

        private static readonly IReadOnlyCollection<string> FieldNames = EnumX
            .FilterByAttribute<Fields, FilterAttribute>()
            .Select(f => f.ToString())
            .ToArray();

        public enum Fields
        {
            /// <summary>
            /// Id and WorkspaceId are the only members that carry the Id attribute besides Filter.
            /// </summary>
            [Id, Filter]
            Id,

            [Filter]
            Name,

            [Filter]
            FileSize,

            [Filter]
            FileName,

            [Filter]
            JobToken,

            [Filter]
            Status,

            [Filter]
            CreatedUtc,

            [Filter]
            UpdatedUtc,

            [Filter]
            IsDeleted,

            [Id, Filter]
            WorkspaceId
        }
    }
}
