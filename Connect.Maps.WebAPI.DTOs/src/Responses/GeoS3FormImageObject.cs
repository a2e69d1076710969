/*
 * Resource holding path strings for a form image and its thumbnail.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoS3FormImageObject : GeoResource
    {
        public string ImagePath { get; set; }
        public string ThumbnailImagePath { get; set; }
    }
}
