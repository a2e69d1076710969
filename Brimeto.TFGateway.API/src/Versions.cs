/*
 * The version of the gateway API types that a side was built with, and the version of that side's
 * own implementation (the service or the wrapper).
 */
namespace Brimeto.TFGateway.API
{
    public class Versions
    {
        public string ApiVersion
        {
            set; get;
        }

        public string ImplementationVersion
        {
            set; get;
        }
    }
}
