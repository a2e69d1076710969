/*
 * Three named modes for toggling layout panel visibility; Disabled is zero, so default.
 */
namespace Fusion.Features.Panels {
    public enum LayoutPanelVisibilityToggleMode {
        Disabled,
        SelectedOnly,
        AllLayoutPanels,
    }
}
