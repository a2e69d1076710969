/*
 * Five zero-based job states written in upper case; NEW is the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public enum GeoDataUpdateJobStatus
    {
        NEW,
        IN_PROGRESS,
        RESOLVED,
        CLOSED,
        BLOCKED
    }
}
