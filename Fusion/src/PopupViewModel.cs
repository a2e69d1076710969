/*
 * View model of a view shown in a popup: App sets Popup while the popup is open, and calls
 * PopupOpened after it opens and PopupClosed before the controller is taken away.
 */
namespace Fusion {
public abstract class PopupViewModel : ViewModel {

    public IPopupController Popup { get; internal set; }

    public virtual void PopupOpened() {}

    public virtual void PopupClosed() {}

}

}
