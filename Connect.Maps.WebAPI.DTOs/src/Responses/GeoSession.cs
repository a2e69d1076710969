/*
 * Session response with two access token strings plus roles and entitlements, without a resource
 * base.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoSession
    {
        public string TCAccessToken { get; set; }
        public string TPaaSAccessToken { get; set; }
        public string Roles { get; set; }
        public string Entitlements { get; set; }
    }
}
