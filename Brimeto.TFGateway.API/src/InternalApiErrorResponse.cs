/*
 * Wraps an HTTP status code, a tracking id string and content of any type.
 */
using System.Net;

namespace Brimeto.TFGateway.API
{
    public class InternalApiErrorResponse
    {
        public HttpStatusCode StatusCode
        {
            set; get;
        }

        public string TrackingId
        {
            set; get;
        }

        /// <summary>
        /// Typed as object, so Json.NET fills it with a JToken when it reads a JSON object or
        /// array.
        /// </summary>
        public object Content
        {
            set; get;
        }
    }
}
