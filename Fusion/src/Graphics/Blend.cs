/*
 * Two blend settings, None and Alpha; None is zero, hence the default.
 */
namespace Fusion.Graphics {
    public enum Blend {
        None,
        Alpha
    }
}
