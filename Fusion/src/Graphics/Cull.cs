/*
 * Two cull settings; None is zero and therefore the default value.
 */
namespace Fusion.Graphics {
    public enum Cull {
        None,
        BackFaces
    }
}
