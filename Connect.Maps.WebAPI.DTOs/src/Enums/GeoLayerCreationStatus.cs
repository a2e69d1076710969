/*
 * Explicitly numbered 1 to 6, so the default value 0 names no status.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoLayerCreationStatus
    {
        Pending = 1,
        InProgress = 2,
        Completed = 3,
        Cancelled = 4,
        Error = 5,
        UnrecognizedInput = 6
    }
}
