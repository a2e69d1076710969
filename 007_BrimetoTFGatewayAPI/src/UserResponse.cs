/*
 * The signed-in user as the gateway reports it, with the entitlement, license level and feature
 * names that a login answers.
 */
namespace Brimeto.TFGateway.API
{
    public class UserResponse
    {
        public User User
        {
            set; get;
        }

        public string Entitlement
        {
            set; get;
        }

        public string LicenseLevel
        {
            set; get;
        }

        public string[] LicenseFeatures
        {
            set; get;
        }
    }
}
