namespace Fusion.UI {
    /// <summary>
    /// Specifies the direction for the slide transition. If this value is None, then no slide transition is used
    /// for the navigation. Otherwise, the content appears to slide across the screen in the specified direction.
    /// </summary>
    public enum NavigationSlideDirection {
        None,
        LeftToRight,
        RightToLeft,
    }
}
