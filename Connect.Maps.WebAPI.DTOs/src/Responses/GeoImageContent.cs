/*
 * Two image content variants on a shared base: one backed by a stream and one by a URL.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;
using System.IO;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoImageContentStream : GeoImageContentBase
    {
        public Stream Stream { get; set; }
    }

    public class GeoImageContentUrl : GeoImageContentBase
    {
        public Uri Url { get; set; }
    }
}
