/*
 * Seven zero-based conflict kinds, Deleted through NotAllowed, numbered 0 to 6.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoConflictType
    {
        Deleted,
        NotDeleted,
        VersionMismatch,
        NotExists,
        Duplicate,
        AlreadyExists,
        NotAllowed
    }
}
