/*
 * Result of an authorization check: a flag, access and refresh tokens, an optional UTC expiry, a
 * memo code, the entitlement, the license level and feature names.
 */
namespace Brimeto.TFGateway.API
{
    public class Entitlements
    {
        /// <summary>
        /// These string constants are static, so Json.NET leaves them out of the JSON; they match
        /// the constants in LoginResponse character for character.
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
        public bool Authorized
        {
            get; set;
        }

        public string AccessToken
        {
            set; get;
        }

        public string RefreshToken
        {
            set; get;
        }

        /// <summary>
        /// Nullable, so an absent expiry reads as null rather than DateTime.MinValue.
        /// </summary>
        public System.DateTime? ExpiryUtc
        {
            set; get;
        }

        public string LoginMemoCode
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
