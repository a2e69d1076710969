/*
 * Its member names form the allowed set for GeoDataUpdateExcludes.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoDataUpdateExcludeType
    {
        NonDeletedJobs,
        ActiveJobs,
        CompletedJobs
    }
}
