/*
 * Represents a mass as a double count of kilograms, built from kilograms through the constructor
 * and from any MassUnit through From; To gives the value in any MassUnit. Pound, ounce and short
 * ton are the avoirdupois ones. Comparison, equality and hashing use the raw kilograms exactly.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("{Kilograms} kg")]
public struct Mass : IComparable, IComparable<Mass>, IEquatable<Mass> {
    /// <summary>
    /// The only state; default(Mass) is a zero mass.
    /// </summary>
    private double kilograms;

    public Mass(double kilograms) {
        this.kilograms = kilograms;
    }

    public double Kilograms { get { return kilograms; } }


    // Logical operator overloads

    public static bool operator == (Mass a, Mass b) {
        return a.kilograms == b.kilograms;
    }
    public static bool operator != (Mass a, Mass b) {
        return a.kilograms != b.kilograms;
    }
    public static bool operator <  (Mass a, Mass b) {
        return a.kilograms  < b.kilograms;
    }
    public static bool operator <= (Mass a, Mass b) {
        return a.kilograms <= b.kilograms;
    }
    public static bool operator >  (Mass a, Mass b) {
        return a.kilograms  > b.kilograms;
    }
    public static bool operator >= (Mass a, Mass b) {
        return a.kilograms >= b.kilograms;
    }


    // Arithmetic operator overloads

    public static Mass operator - (Mass v) {
        return new Mass(-v.kilograms);
    }


    // Units

    public static Mass From(double value, MassUnit unit) {
        return new Mass(value * KilogramsIn(unit));
    }
    public double To(MassUnit unit) {
        return kilograms / KilogramsIn(unit);
    }
    private static double KilogramsIn(MassUnit unit) {
        switch (unit) {
            // Undefined enum values fall through to the base unit, as the formatters' symbols do.
            default                 :
            case MassUnit.Kilogram  : return 1;
            case MassUnit.Tonne     : return 1000;
            case MassUnit.Pound     : return 0.45359237;
            case MassUnit.ShortTon  : return 0.45359237 * 2000;
            case MassUnit.Ounce     : return 0.45359237 / 16;
            case MassUnit.Milligram : return 0.000001;
            case MassUnit.Gram      : return 0.001;
        }
    }
    public static bool IsPositiveInfinity(Mass value) {
        return double.IsPositiveInfinity(value.kilograms);
    }
    public static bool IsNegativeInfinity(Mass value) {
        return double.IsNegativeInfinity(value.kilograms);
    }
    public static bool IsNaN(Mass value) {
        return double.IsNaN(value.kilograms);
    }


    // IComparable members

    public int CompareTo(object other) {
        if (other is Mass) {
            return CompareTo((Mass)other);
        }
        throw new ArgumentException("Invalid argument type.");
    }


    // IComparable<Mass> members

    public int CompareTo(Mass other) {
        return kilograms.CompareTo(other.kilograms);
    }


    // IEquatable<Mass> members

    public override bool Equals(object other) {
        if (!(other is Mass)) {
            return false;
        }
        return Equals((Mass)other);
    }
    public bool Equals(Mass other) {
        return kilograms == other.kilograms;
    }
    public override int GetHashCode() {
        return kilograms.GetHashCode();
    }

}

}
