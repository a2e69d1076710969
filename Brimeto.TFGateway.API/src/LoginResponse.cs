/*
 * Login outcome: an authenticated flag, a memo code, an access token, the entitlement, the license
 * level and feature names, without the refresh token or expiry that Entitlements carries.
 */
namespace Brimeto.TFGateway.API
{
    public class LoginResponse
    {
        /// <summary>
        /// Static constants, so they are not serialized; they have the same names and values as
        /// those in Entitlements, but the two sets are separate, so changing one does not change
        /// the other.
        /// </summary>
        public const string LoginFail = "LoginFail";
        public const string NoUserSeatAllocation = "NoUserSeatAllocation";
        public const string AccountLockedUntil = "AccountLockedUntil";
        public const string TerraFlexBasic = "TerraFlexBasic";
        public const string TerraFlexAdvanced = "TerraFlexAdvanced";
        public const string TerraFlexFreemium = "TerraFlexFreemium";
        public const string TerraFlexStarter = "TerraFlexStarter";
        public const string TerraFlexStandard = "TerraFlexStandard";
        public const string TerraFlexPremium = "TerraFlexPremium";
        public bool Authenticated
        {
            set; get;
        }

        public string LoginMemoCode
        {
            set; get;
        }

        public string AccessToken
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
