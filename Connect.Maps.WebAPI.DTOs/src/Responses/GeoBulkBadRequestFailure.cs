/*
 * Validation failure for one bulk item, identified by index and id.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoBulkBadRequestFailure : GeoBadRequestFailure
    {
        public int Index { get; set; }
        public string Id { get; set; }
    }
}
