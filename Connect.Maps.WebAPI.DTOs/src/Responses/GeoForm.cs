/*
 * Form resource pairing a NetTopologySuite geometry with property, metadata and schema
 * dictionaries, a CRS object and tags. Metadata is read and written through helpers that cope with
 * a null dictionary. GeoFormVersion adds a version number.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using NetTopologySuite.Geometries;
using NetTopologySuite.CoordinateSystems;
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoForm : GeoResource
    {
        public Geometry Geometry { get; set; }
        public IDictionary<string, object> Properties { get; set; }
        public IDictionary<string, object> Metadata { get; set; }
        public IDictionary<string, object> Schema { get; set; }
        public ICRSObject Crs { get; set; }
        public IEnumerable<string> Tags { get; set; }

        /// <summary>
        /// Returns null both when Metadata is unset and when the key is absent, so a stored null
        /// value looks the same as a missing key.
        /// </summary>
        public object GetMetaData(string fieldName)
        {
            if (Metadata == null || !Metadata.ContainsKey(fieldName))
            {
                return null;
            }
            return Metadata[fieldName];
        }

        /// <summary>
        /// Creates the dictionary on first use. Removing before adding makes a repeated key
        /// overwrite its value rather than fail in Add.
        /// </summary>
        public void SetMetaData(string fieldName, object fieldValue)
        {
            if (Metadata == null)
            {
                Metadata = new Dictionary<string, object>();
            }
            if (Metadata.ContainsKey(fieldName))
            {
                Metadata.Remove(fieldName);
            }
            Metadata.Add(fieldName, fieldValue);
        }
    }

    public class GeoFormVersion : GeoForm
    {
        public int Version { get; set; }
    }
}
