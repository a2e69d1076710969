/*
 * Publishes a method to the other features: a call through Host.Invoke with a delegate type of the
 * same name and signature reaches it, run in the context InvokeIn names.
 */
using System;

namespace Fusion {
[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = false)]
public sealed class PublishedMethodAttribute : Attribute {

    public PublishedMethodAttribute(InvokeIn invokeIn = InvokeIn.Default) {
        InvokeIn = invokeIn;
    }

    public InvokeIn InvokeIn { get; private set; }

    public string Documentation { get; set; }

}

}
