/*
 * Failure body for authentication errors; GeoError<T> reads its CODE and MESSAGE constants through
 * reflection.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoAuthorizationFailure : GeoFailureBase
    {
        public const string CODE = "UNAUTHORIZED";
        public const string MESSAGE = "Authentication Failure";

        public GeoInvalidField[] InvalidFields { get; set; }
    }
}
