/*
 * Marks a property; once per property, with Inherited set true.
 */
using System;

namespace Fusion {
[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public class DependencyAttribute : Attribute {
    public DependencyAttribute() {}
}

}
