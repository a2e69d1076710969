/*
 * Not-modified error carrying an ETag and a flag that marks the tag as weak. Both are settable
 * properties, and the class adds no constructor.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs.Exceptions
{
    public class GeoNotModifiedException : Exception
    {
        /// <summary>
        /// Holds the tag text as given; nothing here checks it for quotes or a W/ prefix.
        /// </summary>
        public string ETag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the ETag associated with the exception is a weak tag. (From the RFC: If the ETag enclosed in quotes is prefixed with
        /// the string "W/", then the tag is considered "weak". 
        /// The algorithm for determining whether two entity-tags match is
        /// further defined in RFC7232 where if either or both tags are weak,
        /// then they are considered not equivalent for that comparison purpose.)
        /// </summary>
        public bool IsWeakETag { get; set; }
    }
}
