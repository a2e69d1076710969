/*
 * One page of Session items together with a page token string.
 */
using System.Collections.Generic;

namespace Brimeto.TFGateway.API
{
    public class Sessions
    {
        public List<Session> Items
        {
            set; get;
        }

        public string PageToken
        {
            set; get;
        }
    }
}
