/*
 * Field names a symbol list request may use. The constructor passes GeoFilterBase the names chosen
 * through FilterAttribute, computed once into a static array.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.ExpressionTokens;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoSymbolFilter : GeoFilterBase
    {
        public GeoSymbolFilter() : base(FieldNames)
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
            Name,

            /// <summary>
            /// CreatedUtc and UpdatedUtc carry SortBy only, while Id, Name and Type also carry
            /// Filter.
            /// </summary>
            [SortBy]
            CreatedUtc,

            [SortBy]
            UpdatedUtc,

            [Filter, SortBy]
            Type
        }
    }
}
