/*
 * Failure body for conflicts carrying a conflict type; GeoError<T> reads its CODE and MESSAGE
 * constants through reflection.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoConflictFailure : GeoFailureBase
    {
        public const string CODE = "CONFLICT_ERROR";
        public const string MESSAGE = "Conflict Error";

        public GeoConflictType ConflictType { get; set; }
    }
}
