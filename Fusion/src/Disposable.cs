/*
 * Runs an action when disposed, once; None does nothing. App hands these out as scopes for busy
 * cursors, hidden windows and measurements.
 */
using System;
using System.Threading;

namespace Fusion {
public sealed class Disposable : IDisposable {

    public static readonly Disposable None = new Disposable(null);

    private Action dispose;

    public Disposable(Action dispose) {
        this.dispose = dispose;
    }

    public void Dispose() {
        // Taken out before it runs, so a second Dispose, from any thread, does nothing.
        var action = Interlocked.Exchange(ref dispose, null);
        if (action != null) {
            action();
        }
    }
}

}
