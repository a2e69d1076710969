/*
 * Abstract base holding only the content type string for image payloads.
 */
namespace Connect.Maps.WebAPI.DTOs.Base
{
    public abstract class GeoImageContentBase
    {
        public string ContentType { get; set; }
    }
}
