/*
 * Holds a field name and an accompanying message, both plain strings.
 */
using Connect.Maps.WebAPI.DTOs.Responses;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoInvalidField
    {
        public string Name { get; set; }
        public string Message { get; set; }
    }
}
