/*
 * Image resource holding its UUID and separate upload and download URLs for the full image and its
 * thumbnail.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoImageObject : GeoResource
    {
        public Guid Uuid { get; set; }
        public string UploadUrl { get; set; }
        public string ThumbnailUploadUrl { get; set; }
        public string DownloadUrl { get; set; }
        public string ThumbnailDownloadUrl { get; set; }
    }
}
