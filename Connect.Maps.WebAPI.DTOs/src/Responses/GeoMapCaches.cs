/*
 * Response shapes for map caches: GeoMapCache carries one cache's name, file details, job token,
 * status, hash, feature JSON, UTC timestamps and workspace ids, and GeoMapCaches lists them
 * through the generic resource list base.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoMapCache : GeoResource
    {
        public string Name { get; set; }
        public long FileSize { get; set; }
        public string FileName { get; set; }
        public string JobToken { get; set; }
        public string Status { get; set; }
        public string MD5 { get; set; }
        public bool Compressed { get; set; }
        public string FeatureJSON { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime UpdatedUtc { get; set; }
        public string[] WorkspaceIds { get; set; }
    }

    public class GeoMapCaches : GeoResourceList<GeoMapCache>
    {
    }
}
