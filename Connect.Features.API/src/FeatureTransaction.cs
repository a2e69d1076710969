/*
 * Record of one feature transaction belonging to a series, with count, creation time, status and
 * failures.
 */
using System;

namespace Connect.Features.API
{
    public class FeatureTransaction
    {
        public string Id { get; set; }
        public Guid SeriesId { get; set; }
        public long FeatureCount { get; set; }
        public DateTime CreatedUtc { get; set; }
        public string Status { get; set; }
        public object Failures { get; set; }
    }
}
