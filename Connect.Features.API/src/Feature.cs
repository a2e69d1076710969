/*
 * GeoJSON-style feature: NetTopologySuite geometry, free-form properties, metadata, schema and
 * tags, plus an id and ETag; FeatureCollection groups these and FeatureCollectionRequest validates
 * their tags and metadata.
 */
using NetTopologySuite.Geometries;
using NetTopologySuite.CoordinateSystems;
using System.Collections.Generic;

namespace Connect.Features.API
{
    public class Feature
    {
        public string Id { get; set; }
        /// <summary>
        /// Fixed and read-only, so a serializer can write it but cannot set it.
        /// </summary>
        public string Type => "Feature";
        public Geometry Geometry { get; set; }
        public IDictionary<string, object> Properties { get; set; }
        public ICRSObject Crs { get; set; }
        public IDictionary<string, object> Metadata { get; set; }
        public IDictionary<string, object> Schema { get; set; }
        public IEnumerable<string> Tags { get; set; }
        public string ETag { get; set; }
    }
}
