/*
 * Service status snapshot: availability, load, minimum free space and integer counts keyed by
 * transaction name.
 */
using System.Collections.Generic;

namespace Connect.Features.API
{
    public class Status
    {
        public bool IsAvailable { get; set; }
        public int Load { get; set; }
        public long MinimumFreeSpace { get; set; }
        public IDictionary<string, int> Transactions { get; set; }
    }
}
