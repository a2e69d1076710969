/*
 * Lists the template publication fields a list request may filter on; every member carries Filter
 * and none carries SortBy. The constructor passes GeoFilterBase the names that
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
    public class GeoTemplatePublicationFilter : GeoFilterBase
    {
        public GeoTemplatePublicationFilter() : base(FieldNames)
        {
        }

        private static readonly IReadOnlyCollection<string> FieldNames = EnumX
            .FilterByAttribute<Fields, FilterAttribute>()
            .Select(f => f.ToString())
            .ToArray();

        public enum Fields
        {
            /// <summary>
            /// Id and WorkspaceId are the only members that also carry Id.
            /// </summary>
            [Id, Filter]
            Id,

            [Filter]
            CreatedUtc,

            [Filter]
            UpdatedUtc,

            [Filter]
            IsDeleted,

            [Filter]
            Uuid,

            [Filter]
            TemplateSeriesId,

            [Filter]
            TemplateVersion,

            [Id, Filter]
            WorkspaceId,

            [Filter]
            IsLocked
        }
    }
}
