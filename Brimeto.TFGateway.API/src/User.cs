/*
 * A user of the gateway: its id and the email it signs in with.
 */
namespace Brimeto.TFGateway.API
{
    public class User
    {
        public string Id
        {
            set; get;
        }

        public string Email
        {
            set; get;
        }
    }
}
