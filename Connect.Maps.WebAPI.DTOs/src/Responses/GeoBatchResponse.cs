/*
 * One batch result entry: a numeric status, a reason, a typed body and an error object.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoBatchResponse<T> : GeoResource
    {
        public int Status { get; set; }
        public string Reason { get; set; }
        public T Body { get; set; }
        public GeoError Error { get; set; }
    }
}
