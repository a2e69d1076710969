/*
 * A named source of real-time corrections and the server it comes from.
 */
namespace Brimeto.TFGateway.API
{
    public class RealtimeConfiguration
    {
        public string Id
        {
            get; set;
        }

        public System.DateTime ModifiedTimestamp
        {
            get; set;
        }

        public string Name
        {
            get; set;
        }

        public string Server
        {
            set; get;
        }
    }
}
