/*
 * Declares which layer fields a list request may filter and sort by. Each Fields member is tagged
 * with attributes, and the constructor passes GeoFilterBase the names that EnumX.FilterByAttribute
 * yields for FilterAttribute. Those names are built once into a static array shared by every
 * instance.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoLayerFilter : GeoFilterBase
    {
        public GeoLayerFilter() : base(FieldNames)
        {
        }

        /// <summary>
        /// ToString gives each member's declared name, so Fields.LayerName becomes "LayerName".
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
            LayerName,

            [Id, Filter, SortBy]
            TemplateId,

            [Filter, SortBy]
            TemplateSeriesId,

            [Id, Filter, SortBy]
            StyleId,

            [Filter, SortBy]
            LayerType,

            [Id, Filter, SortBy]
            FileId,

            [Id, Filter, SortBy]
            FileVersionId,

            [Filter, SortBy]
            SourceLayerName,

            [Filter, SortBy]
            CreationStatus,

            [Filter, SortBy]
            IsDeleted,

            [Filter, SortBy]
            Crs,

            [Filter, SortBy]
            AssociationRule,

            /// <summary>
            /// WorkspaceId carries Id and Filter but no SortBy.
            /// </summary>
            [Id, Filter]
            WorkspaceId,
        }
    }
}
