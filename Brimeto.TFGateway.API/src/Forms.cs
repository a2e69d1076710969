/*
 * One page of Form items together with a page token string.
 */
using System.Collections.Generic;

namespace Brimeto.TFGateway.API
{
    public class Forms
    {
        public List<Form> Items
        {
            set; get;
        }

        public string PageToken
        {
            set; get;
        }
    }
}
