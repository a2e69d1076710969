/*
 * Four resize methods numbered 0 to 3; CropToBestFit is the default.
 */
namespace Connect.Maps.WebAPI.DTOs
{
    public enum GeoResizeMethodType
    {
        CropToBestFit,
        Stretch,
        DownOnlyToIdeal,
        AlwaysToIdeal
    }
}
