/*
 * Failure body listing invalid fields; GeoError<T> reads its CODE and MESSAGE constants through
 * reflection.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoBadRequestFailure : GeoFailureBase
    {
        public const string CODE = "VALIDATION_ERROR";
        public const string MESSAGE = "Validation Error";

        public GeoInvalidField[] InvalidFields { get; set; }
    }
}
