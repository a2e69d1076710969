/*
 * Three zero-based cache job states; Error is 0 and the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoMapCacheJobStatus
    {
        Error,
        InProgress,
        Complete
    }
}
