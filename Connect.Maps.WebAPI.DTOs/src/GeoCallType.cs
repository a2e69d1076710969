/*
 * Three zero-based call kinds; Single is 0 and the default.
 */
namespace Connect.Maps.WebAPI.DTOs
{
    public enum GeoCallType
    {
        Single,
        Bulk,
        Batch
    }
}
