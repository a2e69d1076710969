/*
 * Thrown by TFGatewayApiWrapper when the gateway answers a call with a status other than success;
 * it carries that status and the ApiErrorResponse the gateway sent, null when the answer held none.
 */
using System;
using System.Net;

namespace Brimeto.TFGateway.API.Wrapper
{
    public class TFGatewayApiException : Exception
    {
        public TFGatewayApiException(HttpStatusCode statusCode, ApiErrorResponse apiErrorResponse)
            : base("The gateway answered " + (int)statusCode + " " + statusCode + (apiErrorResponse?.Description != null ? ": " + apiErrorResponse.Description : ""))
        {
            StatusCode = statusCode;
            ApiErrorResponse = apiErrorResponse;
        }

        public HttpStatusCode StatusCode
        {
            get;
        }

        public ApiErrorResponse ApiErrorResponse
        {
            get;
        }
    }
}
