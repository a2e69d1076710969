/*
 * Seven mass units; Kilogram is zero and the default value.
 */
namespace Fusion {
    public enum MassUnit {
        Kilogram,
        Tonne,
        Pound,
        ShortTon,
        Ounce,
        Milligram,
        Gram,
    }
}
