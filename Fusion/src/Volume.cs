/*
 * Represents a volume as a double count of cubic millimetres, built from cubic millimetres
 * through the constructor and from any VolumeUnit through From; To gives the value in any
 * VolumeUnit. A gallon is the US liquid gallon of 231 cubic inches. Comparison, equality and
 * hashing use the raw cubic millimetres exactly.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("{CubicMillimeters} mm³")]
public struct Volume : IComparable, IComparable<Volume>, IEquatable<Volume> {
    /// <summary>
    /// The only state; default(Volume) is a zero volume.
    /// </summary>
    private double cubicMillimeters;

    public Volume(double cubicMillimeters) {
        this.cubicMillimeters = cubicMillimeters;
    }

    public double CubicMillimeters { get { return cubicMillimeters; } }


    // Logical operator overloads

    public static bool operator == (Volume a, Volume b) {
        return a.cubicMillimeters == b.cubicMillimeters;
    }
    public static bool operator != (Volume a, Volume b) {
        return a.cubicMillimeters != b.cubicMillimeters;
    }
    public static bool operator <  (Volume a, Volume b) {
        return a.cubicMillimeters  < b.cubicMillimeters;
    }
    public static bool operator <= (Volume a, Volume b) {
        return a.cubicMillimeters <= b.cubicMillimeters;
    }
    public static bool operator >  (Volume a, Volume b) {
        return a.cubicMillimeters  > b.cubicMillimeters;
    }
    public static bool operator >= (Volume a, Volume b) {
        return a.cubicMillimeters >= b.cubicMillimeters;
    }


    // Arithmetic operator overloads

    public static Volume operator - (Volume v) {
        return new Volume(-v.cubicMillimeters);
    }


    // Units

    public static Volume From(double value, VolumeUnit unit) {
        return new Volume(value * CubicMillimetersIn(unit));
    }
    public double To(VolumeUnit unit) {
        return cubicMillimeters / CubicMillimetersIn(unit);
    }
    private static double CubicMillimetersIn(VolumeUnit unit) {
        switch (unit) {
            // Undefined enum values fall through to the base unit, as the formatters' symbols do.
            default                         :
            case VolumeUnit.CubicMillimeter : return 1;
            case VolumeUnit.CubicCentimeter : return 1000;
            case VolumeUnit.CubicMeter      : return 1000000000;
            case VolumeUnit.CubicInch       : return 25.4 * 25.4 * 25.4;
            case VolumeUnit.CubicFoot       : return 304.8 * 304.8 * 304.8;
            case VolumeUnit.CubicYard       : return 914.4 * 914.4 * 914.4;
            case VolumeUnit.Liter           : return 1000000;
            case VolumeUnit.Gallon          : return 231 * 25.4 * 25.4 * 25.4;
        }
    }
    public static bool IsPositiveInfinity(Volume value) {
        return double.IsPositiveInfinity(value.cubicMillimeters);
    }
    public static bool IsNegativeInfinity(Volume value) {
        return double.IsNegativeInfinity(value.cubicMillimeters);
    }
    public static bool IsNaN(Volume value) {
        return double.IsNaN(value.cubicMillimeters);
    }


    // IComparable members

    public int CompareTo(object other) {
        if (other is Volume) {
            return CompareTo((Volume)other);
        }
        throw new ArgumentException("Invalid argument type.");
    }


    // IComparable<Volume> members

    public int CompareTo(Volume other) {
        return cubicMillimeters.CompareTo(other.cubicMillimeters);
    }


    // IEquatable<Volume> members

    public override bool Equals(object other) {
        if (!(other is Volume)) {
            return false;
        }
        return Equals((Volume)other);
    }
    public bool Equals(Volume other) {
        return cubicMillimeters == other.cubicMillimeters;
    }
    public override int GetHashCode() {
        return cubicMillimeters.GetHashCode();
    }

}

}
