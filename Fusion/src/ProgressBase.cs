/*
 * The state of a running operation as a progress view shows it: a text, a percentage (null while
 * the amount done is unknown) and whether the operation can be cancelled. Every change raises
 * ProgressChanged with a snapshot of the three values, posted to the synchronization context the
 * object was created on (the UI thread of the dialog that shows it), so an operation on another
 * thread can report while its handlers touch UI objects.
 */
using System;
using System.Threading;

namespace Fusion {
public abstract class ProgressBase {

    private readonly SynchronizationContext context = SynchronizationContext.Current;
    private string text;
    private double? progressPercentage;
    private bool cancelable;

    public event EventHandler<Update> ProgressChanged;

    public string Text {
        get { return text; }
        set { text = value; OnProgressChanged(); }
    }

    public double? ProgressPercentage {
        get { return progressPercentage; }
        set { progressPercentage = value; OnProgressChanged(); }
    }

    public bool Cancelable {
        get { return cancelable; }
        set { cancelable = value; OnProgressChanged(); }
    }

    /// <summary>
    /// Asks the operation to stop.
    /// </summary>
    public abstract void Cancel();

    private void OnProgressChanged() {
        var update = new Update(text, progressPercentage, cancelable);
        if (context != null) {
            context.Post(_ => ProgressChanged.Raise(this, update), null);
        } else {
            ProgressChanged.Raise(this, update);
        }
    }

    /// <summary>
    /// The values of a progress at one change.
    /// </summary>
    public sealed class Update : EventArgs {

        public Update(string text, double? progressPercentage, bool cancelable) {
            Text = text;
            ProgressPercentage = progressPercentage;
            Cancelable = cancelable;
        }

        public string Text { get; private set; }

        public double? ProgressPercentage { get; private set; }

        public bool Cancelable { get; private set; }
    }
}

}
