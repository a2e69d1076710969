/*
 * Represents a force as a double count of newtons, built from newtons through the constructor and
 * from any ForceUnit through From; To gives the value in any ForceUnit. Kilogram-force and
 * tonne-force use standard gravity, 9.80665 m/s². Comparison, equality and hashing use the raw
 * newtons exactly.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("{Newtons} N")]
public struct Force : IComparable, IComparable<Force>, IEquatable<Force> {
    /// <summary>
    /// The only state; default(Force) is a zero force.
    /// </summary>
    private double newtons;

    public Force(double newtons) {
        this.newtons = newtons;
    }

    public double Newtons { get { return newtons; } }


    // Logical operator overloads

    public static bool operator == (Force a, Force b) {
        return a.newtons == b.newtons;
    }
    public static bool operator != (Force a, Force b) {
        return a.newtons != b.newtons;
    }
    public static bool operator <  (Force a, Force b) {
        return a.newtons  < b.newtons;
    }
    public static bool operator <= (Force a, Force b) {
        return a.newtons <= b.newtons;
    }
    public static bool operator >  (Force a, Force b) {
        return a.newtons  > b.newtons;
    }
    public static bool operator >= (Force a, Force b) {
        return a.newtons >= b.newtons;
    }


    // Arithmetic operator overloads

    public static Force operator - (Force v) {
        return new Force(-v.newtons);
    }


    // Units

    public static Force From(double value, ForceUnit unit) {
        return new Force(value * NewtonsIn(unit));
    }
    public double To(ForceUnit unit) {
        return newtons / NewtonsIn(unit);
    }
    private static double NewtonsIn(ForceUnit unit) {
        switch (unit) {
            // Undefined enum values fall through to the base unit, as the formatters' symbols do.
            default                      :
            case ForceUnit.Newton        : return 1;
            case ForceUnit.Decanewton    : return 10;
            case ForceUnit.Kilonewton    : return 1000;
            case ForceUnit.PoundForce    : return 0.45359237 * 9.80665;
            case ForceUnit.KiloPound     : return 0.45359237 * 9.80665 * 1000;
            case ForceUnit.KilogramForce : return 9.80665;
            case ForceUnit.TonneForce    : return 9806.65;
        }
    }
    public static bool IsPositiveInfinity(Force value) {
        return double.IsPositiveInfinity(value.newtons);
    }
    public static bool IsNegativeInfinity(Force value) {
        return double.IsNegativeInfinity(value.newtons);
    }
    public static bool IsNaN(Force value) {
        return double.IsNaN(value.newtons);
    }


    // IComparable members

    public int CompareTo(object other) {
        if (other is Force) {
            return CompareTo((Force)other);
        }
        throw new ArgumentException("Invalid argument type.");
    }


    // IComparable<Force> members

    public int CompareTo(Force other) {
        return newtons.CompareTo(other.newtons);
    }


    // IEquatable<Force> members

    public override bool Equals(object other) {
        if (!(other is Force)) {
            return false;
        }
        return Equals((Force)other);
    }
    public bool Equals(Force other) {
        return newtons == other.newtons;
    }
    public override int GetHashCode() {
        return newtons.GetHashCode();
    }

}

}
