/*
 * Lets any resource that carries links gain a new link without duplicates, and returns the same
 * resource so calls can be chained.
 */
using System.Collections.Generic;
using System.Linq;

namespace Connect.Maps.WebAPI.DTOs.Base
{
    public interface IGeoLinkResource
    {
        IEnumerable<GeoLink> Links { get; set; }
    }

    public static class GeoLinkResourceX
    {
        public static IGeoLinkResource AddLink(this IGeoLinkResource resource, GeoLink geoLink)
        {
            // Uses GeoLink.Equals, so a link that differs only in letter case is skipped. Links
            // must not be null, or All throws.
            if (resource.Links.All(l => !Equals(l, geoLink)))
            {
                var existingLinks = resource.Links.ToList();
                existingLinks.Add(geoLink);
                resource.Links = existingLinks.ToArray();
            }

            return resource;
        }
    }
}
