/*
 * Records a user id, a Guid and a 64-bit count of used features.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoUserEntitlement
    {
        public string UserId { get; set; }
        public Guid Uuid { get; set; }
        public long UsedFeatureCount { get; set; }
    }
}
