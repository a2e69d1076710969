/*
 * Application resource with category, subcategory and the array of fields it contains.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoApplication : GeoResource
    {
        public string Category { get; set; }
        public string Subcategory { get; set; }
        public GeoApplicationField[] Fields { get; set; }
    }
}
