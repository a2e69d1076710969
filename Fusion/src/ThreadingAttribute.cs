/*
 * Documents on which threads a host member may be used, e.g. "This method can be used only from
 * the UI thread."; the text is kept for readers and tools, and nothing enforces it.
 */
using System;

namespace Fusion {
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public sealed class ThreadingAttribute : Attribute {

    public ThreadingAttribute(string description) {
        Description = description;
    }

    public string Description { get; private set; }

}

}
