/*
 * Numbered 1 to 3, so the default value 0 matches no member.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoDataUpdateStatus
    {
        NeedsUpdating = 1,
        Updated = 2,
        New = 3
    }
}
