/*
 * Form query response adding a scroll id and paging values that may be null.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoQueryForms : GeoForms
    {
        public string ScrollId { get; set; }
        public int? StartIndex { get; set; }
        public int? PageSize { get; set; }
    }
}
