/*
 * Two scaling choices; Nearest is zero, so it is the default.
 */
namespace Fusion.Graphics {
    public enum Scaling {
        Nearest,
        Linear,
    }
}
