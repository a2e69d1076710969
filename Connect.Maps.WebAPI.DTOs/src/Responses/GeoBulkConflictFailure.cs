/*
 * Conflict failure for one bulk item, identified by index and id.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoBulkConflictFailure : GeoConflictFailure
    {
        public int Index { get; set; }
        public string Id { get; set; }
    }
}
