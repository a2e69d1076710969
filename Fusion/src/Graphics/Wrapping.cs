/*
 * Two wrapping choices; None is zero and the default value.
 */
namespace Fusion.Graphics {
    public enum Wrapping {
        None,
        Repeat,
    }
}
