/*
 * List wrapper: Items holds the entries, and Total is a separate settable value that is never
 * computed from Items.
 */
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Base
{
    public interface IGeoResourceList : IGeoLinkResource
    {
        int Total { get; }
        IEnumerable<GeoResource> GetEnumerator();
        string ETag { get; }
    }

    public abstract class GeoResourceList<T> : IGeoResourceList where T: GeoResource
    {
        protected GeoResourceList()
        {
            Links = new GeoLink[0];
        }

        public IEnumerable<GeoLink> Links { get; set; }
        public int Total { get; set; }
        public IEnumerable<T> Items { get; set; }
        /// <summary>
        /// Returns Items itself, typed as GeoResource through covariance. Nothing is enumerated,
        /// and a null Items gives null.
        /// </summary>
        public IEnumerable<GeoResource> GetEnumerator()
        {
            return Items;
        }

        public string ETag { get; set; }
    }
}
