/*
 * Five zero-based upsert actions numbered 0 to 4; POST is the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoUpsertAction
    {
        POST,
        PUT,
        PATCH,
        RESTORE_PUT,
        RESTORE_PATCH
    }
}
