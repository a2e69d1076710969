/*
 * Link support: any ILinkResponse, such as FeatureCollectionResponse, gains AddLink, which creates
 * its link dictionary on first use.
 */
using System.Collections.Generic;

namespace Connect.Features.API
{
    public interface ILinkResponse
    {
        IDictionary<string, string> Links { get; set; }
    }

    public static class LinkResponseExtensions
    {
        /// <summary>
        /// The href argument becomes the dictionary key, and the indexer overwrites any existing
        /// link under that key.
        /// </summary>
        public static void AddLink(this ILinkResponse response, string href, string value)
        {
            if (response.Links == null)
            {
                response.Links = new Dictionary<string, string>();
            }

            response.Links[href] = value;
        }
    }
}
