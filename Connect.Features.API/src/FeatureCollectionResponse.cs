/*
 * Paged feature-collection response that carries total, paging values, a scroll id and links, and
 * can read transaction ids out of its status link.
 */
using NetTopologySuite.CoordinateSystems;
using NetTopologySuite.Geometries;
using System.Collections.Generic;
using System.Linq;


namespace Connect.Features.API
{
    public class FeatureCollectionResponse : FeatureCollection, ILinkResponse
    {
        public int Total { get; set; }
        public int? StartIndex { get; set; }
        public int? PageSize { get; set; }
        public IDictionary<string, string> Links { get; set; }
        public string ScrollId { get; set; }
        /// <summary>
        /// Takes the "status" link, splits it on "/" dropping empty parts, keeps the last part:
        /// "/tx/abc/" gives "abc"; null Links gives an empty array.
        /// </summary>
        public string[] GetTransactionIds() {
            return Links?.Where(l => l.Key == "status").Select(l => l.Value?.Split(new[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries).LastOrDefault()).Where(l => l != null).ToArray() ?? new string[0];
        }
    }
}
