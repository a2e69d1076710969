/*
 * Single member DeletedJobs with value 0, which is also the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoDataUpdateIncludeType
    {
        DeletedJobs
    }
}
