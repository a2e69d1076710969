/*
 * Authorization failure for one bulk item, identified by index and id.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoBulkAuthorizationFailure : GeoAuthorizationFailure
    {
        public int Index { get; set; }
        public string Id { get; set; }
    }
}
