/*
 * Represents an area as a double count of square millimetres, built from square millimetres
 * through the constructor and from any AreaUnit through From; To gives the value in any AreaUnit.
 * Comparison, equality and hashing use the raw square millimetres exactly.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("{SquareMillimeters} mm²")]
public struct Area : IComparable, IComparable<Area>, IEquatable<Area> {
    /// <summary>
    /// The only state; default(Area) is a zero area.
    /// </summary>
    private double squareMillimeters;

    public Area(double squareMillimeters) {
        this.squareMillimeters = squareMillimeters;
    }

    public double SquareMillimeters { get { return squareMillimeters; } }


    // Logical operator overloads

    public static bool operator == (Area a, Area b) {
        return a.squareMillimeters == b.squareMillimeters;
    }
    public static bool operator != (Area a, Area b) {
        return a.squareMillimeters != b.squareMillimeters;
    }
    public static bool operator <  (Area a, Area b) {
        return a.squareMillimeters  < b.squareMillimeters;
    }
    public static bool operator <= (Area a, Area b) {
        return a.squareMillimeters <= b.squareMillimeters;
    }
    public static bool operator >  (Area a, Area b) {
        return a.squareMillimeters  > b.squareMillimeters;
    }
    public static bool operator >= (Area a, Area b) {
        return a.squareMillimeters >= b.squareMillimeters;
    }


    // Arithmetic operator overloads

    public static Area operator - (Area v) {
        return new Area(-v.squareMillimeters);
    }


    // Units

    public static Area From(double value, AreaUnit unit) {
        return new Area(value * SquareMillimetersIn(unit));
    }
    public double To(AreaUnit unit) {
        return squareMillimeters / SquareMillimetersIn(unit);
    }
    private static double SquareMillimetersIn(AreaUnit unit) {
        switch (unit) {
            // Undefined enum values fall through to the base unit, as the formatters' symbols do.
            default                        :
            case AreaUnit.SquareMillimeter : return 1;
            case AreaUnit.SquareCentimeter : return 100;
            case AreaUnit.SquareMeter      : return 1000000;
            case AreaUnit.SquareInch       : return 25.4 * 25.4;
            case AreaUnit.SquareFoot       : return 304.8 * 304.8;
            case AreaUnit.SquareYard       : return 914.4 * 914.4;
        }
    }
    public static bool IsPositiveInfinity(Area value) {
        return double.IsPositiveInfinity(value.squareMillimeters);
    }
    public static bool IsNegativeInfinity(Area value) {
        return double.IsNegativeInfinity(value.squareMillimeters);
    }
    public static bool IsNaN(Area value) {
        return double.IsNaN(value.squareMillimeters);
    }


    // IComparable members

    public int CompareTo(object other) {
        if (other is Area) {
            return CompareTo((Area)other);
        }
        throw new ArgumentException("Invalid argument type.");
    }


    // IComparable<Area> members

    public int CompareTo(Area other) {
        return squareMillimeters.CompareTo(other.squareMillimeters);
    }


    // IEquatable<Area> members

    public override bool Equals(object other) {
        if (!(other is Area)) {
            return false;
        }
        return Equals((Area)other);
    }
    public bool Equals(Area other) {
        return squareMillimeters == other.squareMillimeters;
    }
    public override int GetHashCode() {
        return squareMillimeters.GetHashCode();
    }

}

}
