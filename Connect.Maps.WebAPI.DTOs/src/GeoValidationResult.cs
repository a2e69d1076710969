/*
 * A validation result is an array of errors, each pairing an HTTP status and error payload with an
 * integer Index; GeoFormValidationResult extends it.
 */
using System.Net;
using Connect.Maps.WebAPI.DTOs.Responses;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoValidationError
    {
        public HttpStatusCode Status { get; set; }
        public GeoError Error { get; set; }
        public int Index { get; set; }
    }

    public class GeoValidationResult
    {
        public GeoValidationError[] Errors { get; set; }
    }
}
