/*
 * Wraps a single delete status enum value as a response body.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoDeleteStatus
    {
        public GeoDeleteStatusType Status { get; set; }
    }
}
