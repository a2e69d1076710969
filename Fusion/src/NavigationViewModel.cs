/*
 * View-model base with a settable navigation controller and overridable hooks; NavigatingBack
 * returns true unless overridden.
 */
namespace Fusion {

public abstract class NavigationViewModel : ViewModel {

    public virtual INavigationController Navigation { get; set; }

    public virtual void NavigatingHere() {}

    public virtual bool NavigatingBack() => true;

}

}
