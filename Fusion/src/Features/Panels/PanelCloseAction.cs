/*
 * Two panel close actions; Close is zero, so it is the default.
 */
namespace Fusion.Features.Panels {
    public enum PanelCloseAction {
        Close,
        CloseAndDock,
    }
}
