/*
 * Base of every view model a published view is created from. App sets Host once the view is
 * configured, and passes on the keys that the view left unhandled to OnKeyDown and OnKeyUp.
 */
using System.Windows.Input;

namespace Fusion {
public abstract class ViewModel : BindingSource {

    private IHost host;

    public virtual IHost Host {
        get { return host; }
        set { SetValue(ref host, value); }
    }

    public virtual void OnKeyDown(KeyEventArgs e) {}

    public virtual void OnKeyUp(KeyEventArgs e) {}

}

}
