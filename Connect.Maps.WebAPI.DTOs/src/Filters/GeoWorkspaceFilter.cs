/*
 * Declares the workspace fields a list request may filter and sort by; every member carries both
 * Filter and SortBy, and only Id carries Id. The constructor hands GeoFilterBase the names that
 * EnumX.FilterByAttribute yields for FilterAttribute, computed once into a static array.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoWorkspaceFilter : GeoFilterBase
    {
        public GeoWorkspaceFilter()
            : base(FieldNames)
        {
        }

        /// <summary>
        /// Each entry is a member's declared name, so Fields.Crs gives "Crs".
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
            Name,

            [Filter, SortBy]
            Uuid,

            [Filter, SortBy]
            CreatedUtc,

            [Filter, SortBy]
            UpdatedUtc,

            [Filter, SortBy]
            IsDeleted,

            [Filter, SortBy]
            ConnectFileId,

            [Filter, SortBy]
            BackgroundMapType,

            [Filter, SortBy]
            Crs
        }
    }
}
