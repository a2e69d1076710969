/*
 * Failure response for a missing resource, with a fixed code and default text.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoNotFoundFailure : GeoFailureBase
    {
        public const string CODE = "RESOURCE_NOT_FOUND_ERROR";
        public const string MESSAGE = "Resource Not Found Error";
        /// <summary>
        /// Settable per instance and separate from the MESSAGE constant.
        /// </summary>
        public string Message { get; set; }
    }
}
