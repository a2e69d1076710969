/*
 * Transaction series summary: id, feature count, status and optional failure flag.
 */
using System;

namespace Connect.Features.API
{
    public class FeatureTransactionSeries
    {
        public Guid Id { get; set; }
        public long FeatureCount { get; set; }
        public string Status { get; set; }
        public bool? HasFailures { get; set; }
    }
}
