/*
 * A base station identified by name, with a username string and a password string.
 */
namespace Brimeto.TFGateway.API
{
    public class PreferredBaseStation
    {
        public string Name
        {
            get; set;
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
