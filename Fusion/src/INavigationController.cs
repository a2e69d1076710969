/*
 * Navigates to a named view with a parameter, home, or back when CanNavigateBack allows.
 */
using System;

namespace Fusion {
    public interface INavigationController {
        Boolean CanNavigateBack { get; }
        void Navigate( String viewName, Object parameter);
        void NavigateHome();
        void NavigateBack();
    }
}
