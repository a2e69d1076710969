/*
 * Five zero-based export job states; the default value 0 is Unsubmitted.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoExportJobStatus
    {
        Unsubmitted,
        Error,
        InProgress,
        Complete,
        NoData
    }
}
