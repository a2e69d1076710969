/*
 * One page of Task items together with a page token string.
 */
using System.Collections.Generic;

namespace Brimeto.TFGateway.API
{
    public class Tasks
    {
        public List<Task> Items
        {
            set; get;
        }

        public string PageToken
        {
            set; get;
        }
    }
}
