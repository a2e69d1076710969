/*
 * Built-in feature, always loaded by App, that publishes what the App keeps for diagnostics:
 * performance metrics, the published methods, the published-method log and the buffered trace. A
 * test or another feature reaches them through Host.Invoke with the delegate types below; the
 * diagnostic view (UI/DiagnosticView.cs) does not, it reads App and the trace listener directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Fusion.Features.Testing
{
    public delegate IReadOnlyDictionary<string, PerformanceMetric> Testing_GetPerformanceMetrics();

    public delegate IEnumerable<Tuple<string, string, string, string>> Testing_GetPublishedMethods();

    public delegate IEnumerable<Tuple<DateTime, string, string, string, string>> Testing_GetPublishedMethodLog();

    public delegate IEnumerable<string> Testing_TakeTrace(int count);

    public sealed class TestingFeature : App.Feature
    {
        [PublishedMethod(InvokeIn.UI, Documentation = "Gets the performance metrics, keyed by \"operation (target)\"")]
        public IReadOnlyDictionary<string, PerformanceMetric> Testing_GetPerformanceMetrics()
        {
            return App.Current.GetPerformanceMetrics();
        }

        [PublishedMethod(Documentation = "Gets the target, signature, invocation context and documentation of each published method")]
        public IEnumerable<Tuple<string, string, string, string>> Testing_GetPublishedMethods()
        {
            return App.Current.PublishedMethods.ToArray();
        }

        [PublishedMethod(InvokeIn.UI, Documentation = "Gets the time, source, target, signature and context of each logged published-method call")]
        public IEnumerable<Tuple<DateTime, string, string, string, string>> Testing_GetPublishedMethodLog()
        {
            return App.Current.PublishedMethodLog.ToArray();
        }

        [PublishedMethod(Documentation = "Takes at most count of the oldest buffered trace entries")]
        public IEnumerable<string> Testing_TakeTrace(int count)
        {
            var listener = Trace.Listeners.OfType<BufferedTraceListener>().FirstOrDefault();

            return listener != null ? listener.Take(count).ToArray() : new string[0];
        }
    }
}
