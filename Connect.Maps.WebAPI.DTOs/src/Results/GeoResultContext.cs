/*
 * Result wrappers that pair a resource with the processing context and a cached flag. The
 * non-resource variant also carries an ETag, while the resource variant requires T to implement
 * IGeoLinkResource.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Results
{
    public abstract class GeoResultContextBase
    {
        public GeoProcessingsContext ProcessingsContext { get; set; }
        public bool IsResourceCached { get; set; }
    }

    public class GeoNonResourceResultContext<T> : GeoResultContextBase
    {
        public T Resource { get; set; }
        public string ETag { get; set; }
    }

    public class GeoResourceResultContext<T> : GeoResultContextBase
        where T : IGeoLinkResource
    {
        public T Resource { get; set; }
    }
}
