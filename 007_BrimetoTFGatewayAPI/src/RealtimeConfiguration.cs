/*
 * A named source of real-time corrections: the server, its mount point and the credentials for it.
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

        public string MountPoint
        {
            set; get;
        }

        public string Username
        {
            set; get;
        }

        public string Password
        {
            set; get;
        }
    }
}
