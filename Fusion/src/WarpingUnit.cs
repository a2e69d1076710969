/*
 * Three warping units; Millimeter is zero and the default value.
 */
namespace Fusion {
    public enum WarpingUnit {
        Millimeter,
        Centimeter,
        Inch,
    }
}
