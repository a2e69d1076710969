/*
 * Represents a length as a double count of millimetres, built from millimetres through the
 * constructor and from any LengthUnit through From; To gives the value in any LengthUnit. US survey
 * units use the survey foot of 1200/3937 m. Comparison, equality and hashing use the raw
 * millimetres exactly.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("{Millimeters} mm")]
public struct Length : IComparable, IComparable<Length>, IEquatable<Length> {
    /// <summary>
    /// The only state; default(Length) is a zero length.
    /// </summary>
    private double millimeters;

    public Length(double millimeters) {
        this.millimeters = millimeters;
    }

    public double Millimeters { get { return millimeters; } }


    // Logical operator overloads

    public static bool operator == (Length a, Length b) {
        return a.millimeters == b.millimeters;
    }
    public static bool operator != (Length a, Length b) {
        return a.millimeters != b.millimeters;
    }
    public static bool operator <  (Length a, Length b) {
        return a.millimeters  < b.millimeters;
    }
    public static bool operator <= (Length a, Length b) {
        return a.millimeters <= b.millimeters;
    }
    public static bool operator >  (Length a, Length b) {
        return a.millimeters  > b.millimeters;
    }
    public static bool operator >= (Length a, Length b) {
        return a.millimeters >= b.millimeters;
    }


    // Arithmetic operator overloads

    public static Length operator - (Length v) {
        return new Length(-v.millimeters);
    }


    // Units

    public static Length From(double value, LengthUnit unit) {
        return new Length(value * MillimetersIn(unit));
    }
    public double To(LengthUnit unit) {
        return millimeters / MillimetersIn(unit);
    }
    private static double MillimetersIn(LengthUnit unit) {
        switch (unit) {
            // Undefined enum values fall through to the base unit, as the formatters' symbols do.
            default                      :
            case LengthUnit.Millimeter   : return 1;
            case LengthUnit.Centimeter   : return 10;
            case LengthUnit.Meter        : return 1000;
            case LengthUnit.Kilometer    : return 1000000;
            case LengthUnit.Inch         : return 25.4;
            case LengthUnit.Foot         : return 304.8;
            case LengthUnit.Yard         : return 914.4;
            case LengthUnit.Mile         : return 1609344;
            case LengthUnit.USSurveyInch : return 1200000.0 / 3937 / 12;
            case LengthUnit.USSurveyFoot : return 1200000.0 / 3937;
            case LengthUnit.USSurveyYard : return 1200000.0 / 3937 * 3;
            case LengthUnit.USSurveyMile : return 1200000.0 / 3937 * 5280;
        }
    }
    public static bool IsPositiveInfinity(Length value) {
        return double.IsPositiveInfinity(value.millimeters);
    }
    public static bool IsNegativeInfinity(Length value) {
        return double.IsNegativeInfinity(value.millimeters);
    }
    public static bool IsNaN(Length value) {
        return double.IsNaN(value.millimeters);
    }


    // IComparable members

    public int CompareTo(object other) {
        if (other is Length) {
            return CompareTo((Length)other);
        }
        throw new ArgumentException("Invalid argument type.");
    }


    // IComparable<Length> members

    public int CompareTo(Length other) {
        return millimeters.CompareTo(other.millimeters);
    }


    // IEquatable<Length> members

    public override bool Equals(object other) {
        if (!(other is Length)) {
            return false;
        }
        return Equals((Length)other);
    }
    public bool Equals(Length other) {
        return millimeters == other.millimeters;
    }
    public override int GetHashCode() {
        return millimeters.GetHashCode();
    }

}

}
