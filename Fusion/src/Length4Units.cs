/*
 * Three length units; Millimeter is zero and the default value.
 */
namespace Fusion {
    public enum Length4Units {
        Millimeter,
        Centimeter,
        Inch
    }
}
