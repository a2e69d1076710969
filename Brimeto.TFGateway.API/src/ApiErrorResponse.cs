/*
 * Error body with an origin, a description, a Guid tracking id and an optional nested internal
 * response.
 */
using System;

namespace Brimeto.TFGateway.API
{
    public class ApiErrorResponse
    {
        public string Origin
        {
            set; get;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Typed as Guid, unlike the string TrackingId of InternalApiErrorResponse, so a value that
        /// is not a Guid fails to deserialize here.
        /// </summary>
        public Guid TrackingId
        {
            set; get;
        }

        public InternalApiErrorResponse InternalApiErrorResponse
        {
            set; get;
        }
    }
}
