/*
 * Publishes a view under a name: the marked method takes the creation parameter and returns the
 * view model, and ViewType names the element created for it. A method may publish several views.
 */
using System;

namespace Fusion {
[AttributeUsage(AttributeTargets.Method, Inherited = true, AllowMultiple = true)]
public sealed class PublishedViewAttribute : Attribute {

    public PublishedViewAttribute(string viewName) {
        ViewName = viewName;
    }

    public string ViewName { get; private set; }

    public Type ViewType { get; set; }

    public string Documentation { get; set; }

}

}
