/*
 * Three mipmapping choices; None is zero and the default value.
 */
namespace Fusion.Graphics {
    public enum Mipmapping {
        None,
        Nearest,
        Linear,
    }
}
