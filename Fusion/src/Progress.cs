/*
 * The progress handed to the operation of a progress dialog: Cancel, from the dialog's stop
 * command, cancels CancellationToken, which the operation passes on or checks, so that it ends
 * with an OperationCanceledException for that token and the dialog reports it as cancelled.
 */
using System;
using System.Threading;

namespace Fusion {
public sealed class Progress : ProgressBase, IDisposable {

    private readonly CancellationTokenSource cancellation = new CancellationTokenSource();

    public CancellationToken CancellationToken {
        get { return cancellation.Token; }
    }

    public override void Cancel() {
        cancellation.Cancel();
    }

    public void Dispose() {
        cancellation.Dispose();
    }
}

}
