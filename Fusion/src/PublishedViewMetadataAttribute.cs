/*
 * One key and value of metadata for the views a method publishes, e.g. "Panel.Location"; read
 * through PublishedViewInfo.GetMetadata.
 */
using System;

namespace Fusion {
[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public sealed class PublishedViewMetadataAttribute : Attribute {

    public PublishedViewMetadataAttribute(string key, object value) {
        Key   = key;
        Value = value;
    }

    public string Key { get; private set; }

    public object Value { get; private set; }

}

}
