/*
 * Eight volume units; CubicMillimeter is zero and the default value.
 */
namespace Fusion {
    public enum VolumeUnit {
        CubicMillimeter,
        CubicCentimeter,
        CubicMeter,
        CubicInch,
        CubicFoot,
        CubicYard,
        Liter,
        Gallon,
    }
}
