/*
 * Three zero-based delete outcomes; AlreadyDeleted is 0 and the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoDeleteStatusType
    {
        AlreadyDeleted,
        Deleted,
        NotExists
    }
}
