/*
 * Sort options for data update jobs. The allowed names are the GeoDataUpdateJobFilter.Fields
 * members marked with SortByAttribute, built once and given to the base.
 */
using System.Collections.Generic;
using System.Linq;
using Connect.Maps.Utilities.Extensions;
using Connect.Maps.WebAPI.DTOs.Filters;

namespace Connect.Maps.WebAPI.DTOs.SortBys
{
    public class GeoDataUpdateJobSortBy : GeoSortByBase
    {
        private static readonly IReadOnlyCollection<string> FieldNames = EnumX
                .FilterByAttribute<GeoDataUpdateJobFilter.Fields, SortByAttribute>()
                .Select(f => f.ToString())
                .ToArray();

        public GeoDataUpdateJobSortBy() : base(FieldNames)
        {
        }
    }
}
