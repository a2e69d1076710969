/*
 * Base resource with an id, an ETag and links. The constructor sets Links to an empty array so
 * that AddLink works on a new instance.
 */
using System;
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Base
{
    public interface IResourceId
    {
        string Id { get; set; }
    }

    [Serializable]
    public class GeoResource : IResourceId, IGeoLinkResource
    {
        public GeoResource()
        {
            Links = new GeoLink[0];
        }
        public IEnumerable<GeoLink> Links { get; set; }
        public string Id { get; set; }
        public string ETag { get; set; }
    }
}
