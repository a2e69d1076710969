/*
 * Error response shapes. A base class holds a code and message, and three variants extend it:
 * GeoError carries a raw JToken failure, GeoError<T> carries a typed failure, and
 * GeoExternalApiError adds the external server type, status code and reason phrase. GeoError<T>
 * takes its code and message from the CODE and MESSAGE constants declared on its failure type.
 * Both GeoError<T> and GeoExternalApiError convert to plain GeoError, and that conversion turns
 * the failure into a JToken. GeoErrorOld and GeoErrorsOld use a separate ErrorCode/ErrorMessage
 * layout that is not derived from the base.
 */
using Connect.Maps.Utilities;
using Connect.Maps.WebAPI.DTOs.Enums;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public abstract class GeoErrorBase
    {
        public string Code { get; set; }
        public string Message { get; set; }

        /// <summary>
        /// Text form is the JSON that JsonSerializerUtility produces for this instance, not just
        /// the message.
        /// </summary>
        public override string ToString()
        {
            return new JsonSerializerUtility().Serialize(this);
        }
    }

    public class GeoErrorOld
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class GeoError : GeoErrorBase
    {
        public JToken Failure { get; set; }
    }

    public class GeoExternalApiError : GeoErrorBase
    {
        public GeoExternalApiError()
        {
            Code = "EXTERNAL_API_EXCEPTION";
            Message = "External API exception";
        }

        public GeoExternalServerType ServerType { get; set; }
        public int StatusCode { get; set; }
        public string ReasonPhrase { get; set; }
        public JToken Failure { get; set; }

        /// <summary>
        /// The conversion is explicit and loses ServerType, StatusCode and ReasonPhrase; only Code,
        /// Message and the Failure token carry over.
        /// </summary>
        public static explicit operator GeoError(GeoExternalApiError error)
        {
            return new GeoError
            {
                Code = error.Code,
                Message = error.Message,
                Failure = error.Failure
            };
        }
    }

    public class GeoError<T> : GeoErrorBase
    {
        public GeoError()
        {
            var type = typeof(T);
            // For an array failure type the element type supplies the constants, e.g.
            // GeoBulkBadRequestFailure[] reads them from GeoBulkBadRequestFailure.
            if (type.IsArray)
            {
                type = type.GetElementType();
            }

            // FlattenHierarchy finds inherited constants: GeoBulkBadRequestFailure declares none,
            // yet gets VALIDATION_ERROR from GeoBadRequestFailure. A type lacking the field yields
            // an empty string.
            Code = (string)type?.GetField("CODE", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) ?? string.Empty;
            Message = (string)type?.GetField("MESSAGE", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) ?? string.Empty;
        }

        public T Failure { get; set; }

        /// <summary>
        /// Implicit, so a GeoError&lt;T&gt; can be used wherever GeoError is expected; the typed
        /// Failure becomes a JToken via ToJToken.
        /// </summary>
        public static implicit operator GeoError(GeoError<T> error)
        {
            return new GeoError
            {
                Code = error.Code,
                Message = error.Message,
                Failure = new JsonSerializerUtility().ToJToken(error.Failure)
            };
        }
    }

    public class GeoErrorsOld
    {
        public GeoErrorOld[] Errors { get; set; }
    }
}
