/*
 * Declares the application fields a list request may filter and sort by, from the fields of
 * GeoApplication. The constructor hands GeoFilterBase the names that EnumX.FilterByAttribute yields
 * for FilterAttribute, computed once into a static array.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;

namespace Connect.Maps.WebAPI.DTOs.Filters
{
    public class GeoApplicationFilter : GeoFilterBase
    {
        public GeoApplicationFilter() : base(FieldNames)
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
            Category,

            [Filter, SortBy]
            Subcategory
        }
    }
}
