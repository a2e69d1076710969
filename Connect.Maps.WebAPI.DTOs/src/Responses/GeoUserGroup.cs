/*
 * A user group, the item of GeoGroups: a resource with its id, ETag and links.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoUserGroup : GeoResource
    {
    }
}
