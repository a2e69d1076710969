/*
 * Keeps the latest trace entries in memory: Write collects fragments, WriteLine closes them into
 * one entry on a bounded queue, and Take removes entries for a reader.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;


namespace Fusion {
public sealed class BufferedTraceListener : TraceListener {

    private ConcurrentQueue<string> rawEventBuffer = new ConcurrentQueue<string>();

    private StringBuilder rawEventBuilder  = new StringBuilder();

    public BufferedTraceListener() {
        BufferSize = 1000;
    }

    public int BufferSize { get; set; }

    public override bool IsThreadSafe {
        get { return true; }
    }

    public override void Write(string message) {
        lock (rawEventBuilder) {
            rawEventBuilder.Append(message);
        }
    }

    public override void WriteLine(string message) {
        lock (rawEventBuilder) {
            rawEventBuilder.AppendLine(message);
            // Drops the oldest entry when the queue already holds BufferSize, so at 1000 it stays
            // at 1000; a BufferSize of zero or less still keeps one entry.
            if (rawEventBuffer.Count > BufferSize - 1) {
                rawEventBuffer.TryDequeue(out _);
            }
            // Each entry ends with the newline added by AppendLine.
            rawEventBuffer.Enqueue(rawEventBuilder.ToString());
            rawEventBuilder.Clear();
        }
    }

    public IEnumerable<string> Take(int count) {
        // Lazy: entries leave the queue only as the result is enumerated, and fewer than count
        // come back once it runs empty.
        for (var i = 0; i < count; i++) {
            String entry = string.Empty;
            if (rawEventBuffer.TryDequeue(out entry)) {
                yield return entry;
            }
        }
    }
}

}
