/*
 * Response shapes pairing a resource with a project id and key string, plus their generic list.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoOrgProjectLink : GeoResource
    {
        public string ProjectId { get; set; }
        public string SecretKey { get; set; }
    }

    public class GeoOrgProjectLinks : GeoResourceList<GeoOrgProjectLink>
    {
    }
}
