/*
 * Two panel selector navigation actions; Replace is zero and thus the default.
 */
namespace Fusion.Features.Panels {
    public enum PanelSelectorNavigationAction {
        Replace,
        ToggleVisibility,
    }
}
