/*
 * Metadata tag described by a name, a namespace and a type.
 */
using System;

namespace Connect.Features.API
{
    public class MetadataTag
    {
        public string Name { get; set; }
        public string Namespace { get; set; }
        public string Type { get; set; }
    }
}
