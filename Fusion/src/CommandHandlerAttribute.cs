/*
 * Marks a method as a command handler, at most once and not inherited; MeasurePerformance defaults
 * to true.
 */
using System;

namespace Fusion {
[AttributeUsage(AttributeTargets.Method, AllowMultiple=false, Inherited=false)]
public sealed class CommandHandlerAttribute : Attribute {

    public CommandHandlerAttribute() {
        MeasurePerformance = true;
    }

    public bool MeasurePerformance { get; set; }
    
}

}
