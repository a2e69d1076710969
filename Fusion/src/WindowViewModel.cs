/*
 * View model of a view shown in a window: App sets Window once the window has loaded, and calls
 * WindowOpened then, and WindowClosed before the controller is taken away.
 */
namespace Fusion {
public abstract class WindowViewModel : ViewModel {

    public IWindowController Window { get; internal set; }

    public virtual void WindowOpened() {}

    public virtual void WindowClosed() {}

}

}
