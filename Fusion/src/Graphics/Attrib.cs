/*
 * Names attribute formats by element type and component count, such as Float3 or Short4Normalized;
 * None is zero and the default.
 */
namespace Fusion.Graphics {
    public enum Attrib {
        None,
        RGBA,
        Short2,
        Short2Normalized,
        Short4,
        Short4Normalized,
        UShort2,
        UShort2Normalized,
        UShort4,
        UShort4Normalized,
        Float,
        Float2,
        Float3,
        Float4,
    }
}
