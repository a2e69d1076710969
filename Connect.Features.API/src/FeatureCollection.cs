/*
 * GeoJSON-style container: a read-only type string, an optional CRS and the features.
 */
using NetTopologySuite.CoordinateSystems;
using System.Collections.Generic;

namespace Connect.Features.API
{
    public class FeatureCollection
    {
        public string Type => "FeatureCollection";        
        public ICRSObject Crs { get; set; }
        public IEnumerable<Feature> Features { get; set; }
    }
}
