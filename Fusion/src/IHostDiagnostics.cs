/*
 * Declares the host's diagnostic calls for errors, warnings and information, each taking a format
 * string with arguments, plus a performance measurement returned as an IDisposable.
 */
using System;
using System.Linq;

namespace Fusion
{
    public interface IHostDiagnostics
    {
        [Threading("This method can be used from any thread.")]
        void Error(string format, params object[] args);

        [Threading("This method can be used from any thread.")]
        void Warning(string format, params object[] args);

        [Threading("This method can be used from any thread.")]
        void Information(string format, params object[] args);

        [Threading("This method can be used from any thread.")]
        IDisposable MeasurePerformance(string format, params object[] args);
    }
}
