/*
 * Timing of one operation on one target, filled by App.Measure: the number of samples, their
 * total, minimum and maximum; the average and the text for the log are derived from them.
 */
using System;
using System.Globalization;

namespace Fusion {
public sealed class PerformanceMetric {

    public string Operation { get; set; }

    public string Target { get; set; }

    public int Samples { get; set; }

    public TimeSpan Total { get; set; }

    public TimeSpan Minimum { get; set; }

    public TimeSpan Maximum { get; set; }

    public TimeSpan Average {
        get { return Samples > 0 ? TimeSpan.FromTicks(Total.Ticks / Samples) : TimeSpan.Zero; }
    }

    public override string ToString() {
        if (Samples == 0) {
            return "no samples";
        }
        return string.Format(CultureInfo.InvariantCulture, "{0} samples, total {1:0.00} ms, minimum {2:0.00} ms, maximum {3:0.00} ms, average {4:0.00} ms",
            Samples, Total.TotalMilliseconds, Minimum.TotalMilliseconds, Maximum.TotalMilliseconds, Average.TotalMilliseconds);
    }
}

}
