/*
 * Resource list whose items are GeoApplication objects, with no added members.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoApplications : GeoResourceList<GeoApplication>
    {
    }
}
