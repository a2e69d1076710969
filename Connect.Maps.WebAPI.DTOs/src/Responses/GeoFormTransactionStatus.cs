/*
 * Transaction status resource: a 64-bit count, a status string and a nullable failure flag.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoFormTransactionStatus : GeoResource
    {
        public long Count { get; set; }
        public string Status { get; set; }
        public bool? HasFailures { get; set; }
    }
}
