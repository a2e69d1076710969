/*
 * Represents an angle as a double count of radians, built from degrees through the constructor or
 * the implicit conversion from double, and from radians through FromRadians and the inverse
 * trigonometric factories. Operators and helpers work on the stored radians and wrap the result
 * straight back into an Angle, so chained arithmetic never round-trips through degrees.
 * Comparison, equality and hashing use the raw radians exactly, while Near allows a rounding
 * tolerance. Text output and the debugger display show degrees.
 */
using System;
using System.Diagnostics;

namespace Fusion {

[Serializable, DebuggerDisplay("{Degrees} degrees")]
public struct Angle : IComparable, IComparable<Angle>, IEquatable<Angle>, IFormattable, INear<Angle> {
    /// <summary>
    /// Left at its default, so it holds zero radians.
    /// </summary>
    public static readonly Angle Zero;

    /// <summary>
    /// The only state; every property, operator and comparison derives from it, and default(Angle)
    /// is a zero angle.
    /// </summary>
    private double radians;

    public Angle(double degrees) {
        radians = ToRadians(degrees);
    }

    public double Degrees { get { return ToDegrees(radians); } }
    public double Radians { get { return      radians;       } }

    public double Sin { get { return Math.Sin(radians); } }
    public double Cos { get { return Math.Cos(radians); } }
    public double Tan { get { return Math.Tan(radians); } }


    // Logical operator overloads

    public static bool operator == (Angle a, Angle b) {
        // Exact comparison of the radian values; angles reached by different arithmetic can differ
        // in the last bits, so computed values are better compared with Near.
        return a.radians == b.radians;
    }
    public static bool operator != (Angle a, Angle b) {
        return a.radians != b.radians;
    }
    public static bool operator <  (Angle a, Angle b) {
        return a.radians  < b.radians;
    }
    public static bool operator <= (Angle a, Angle b) {
        return a.radians <= b.radians;
    }
    public static bool operator >  (Angle a, Angle b) {
        return a.radians  > b.radians;
    }
    public static bool operator >= (Angle a, Angle b) {
        return a.radians >= b.radians;
    }


    // Arithmetic operator overloads

    public static Angle operator + (Angle v) {
        return v;
    }
    public static Angle operator + (Angle a, Angle b) {
        // Object initializers set radians directly, skipping the degrees constructor.
        return new Angle { radians = a.radians + b.radians };
    }

    public static Angle operator - (Angle v) {
        return new Angle { radians = -v.radians };
    }
    public static Angle operator - (Angle a, Angle b) {
        return new Angle { radians = a.radians - b.radians };
    }

    /// <summary>
    /// Both operand orders exist so that 2 * a and a * 2 both compile.
    /// </summary>
    public static Angle operator * (double a, Angle b) {
        return new Angle { radians = a * b.radians };
    }
    public static Angle operator * (Angle a, double b) {
        return new Angle { radians = a.radians * b };
    }
    public static Angle operator / (Angle a, double b) {
        return new Angle { radians = a.radians / b };
    }
    /// <summary>
    /// Dividing two angles gives a plain ratio, e.g. 90 degrees / 30 degrees = 3; Round relies on
    /// this.
    /// </summary>
    public static double operator / (Angle a, Angle b) {
        return a.radians / b.radians;
    }
    /// <summary>
    /// The remainder takes the sign of the dividend, as C# double % does: 370 % 360 degrees gives
    /// 10 degrees and -370 % 360 gives -10.
    /// </summary>
    public static Angle operator % (Angle a, Angle b) {
        return new Angle { radians = a.radians % b.radians };
    }


    // User-defined conversion operator overloads

    public static implicit operator Angle(double degrees) {
        // The double is read as degrees, so Angle a = 90 is a right angle, and comparisons such as
        // angle > 0 convert 0 as 0 degrees.
        return new Angle(degrees);
    }


    // Extended arithmetic functions

    public static Angle Acos(double cos) {
        return new Angle { radians = Math.Acos(cos) };
    }
    public static Angle Asin(double sin) {
        return new Angle { radians = Math.Asin(sin) };
    }
    public static Angle Atan(double tan) {
        return new Angle { radians = Math.Atan(tan) };
    }
    public static Angle Atan(double y, double x) {
        // Atan2 takes the quadrant from the signs of y and x: (1, -1) gives 135 degrees, whereas
        // Atan(-1) alone gives -45.
        return new Angle { radians = Math.Atan2(y, x) };
    }
    public static Angle FromRadians(double radians) {
        return new Angle { radians = radians };
    }
    public static bool IsInfinity(Angle value) {
        return double.IsInfinity(value.radians);
    }
    public static bool IsPositiveInfinity(Angle value) {
        return double.IsPositiveInfinity(value.radians);
    }
    public static bool IsNegativeInfinity(Angle value) {
        return double.IsNegativeInfinity(value.radians);
    }
    public static bool IsNaN(Angle value) {
        return double.IsNaN(value.radians);
    }
    public static Angle Abs(Angle value) {
        return new Angle { radians = Math.Abs(value.radians) };
    }
    public static Angle Max(Angle a, Angle b) {
        return new Angle { radians = Math.Max(a.radians, b.radians) };
    }
    public static Angle Min(Angle a, Angle b) {
        return new Angle { radians = Math.Min(a.radians, b.radians) };
    }
    public static Angle Round(Angle angle, Angle precision, RoundingMode roundingMode) {
        // Counts how many precision steps fit, rounds that count, then scales back. For 37 degrees
        // at a precision of 15 the ratio is about 2.47: Nearest and Down give 30, Up gives 45.
        // Nearest sends halves away from zero, so 2.5 steps become 3. Any other mode skips
        // rounding and returns the input, give or take floating-point error.
        double value = angle / precision;
        switch (roundingMode) {
            case RoundingMode.Nearest : value = Math.Round (value, MidpointRounding.AwayFromZero); break;
            case RoundingMode.Up      : value = Math.Ceiling(value);                               break;
            case RoundingMode.Down    : value = Math.Floor  (value);                               break;
        }
        return value * precision;
    }
    public static int Sign(Angle value) {
        // Returns -1, 0 or 1; Math.Sign throws ArithmeticException for a NaN angle.
        return Math.Sign(value.radians);
    }
    public static double ToDegrees(double radians) {
        return radians * 180 / Math.PI;
    }
    public static double ToRadians(double degrees) {
        return degrees * Math.PI / 180;
    }
    public double To(AngleUnit unit) {
        switch (unit) {
            // Any unit other than Radians, including undefined enum values, falls through to
            // degrees.
            default                 :
            case AngleUnit.Degrees  : return Degrees;
            case AngleUnit.Radians  : return Radians;
        }
    }
    

    // IComparable members

    public int CompareTo(object other) {
        // Arguments that are not an Angle, null included, throw instead of comparing.
        if (other is Angle) {
            return CompareTo((Angle)other);
        }
        throw new ArgumentException("Invalid argument type.");
    }


    // IComparable<Angle> members

    public int CompareTo(Angle other) {
        // Uses double.CompareTo, which ranks NaN below every other value, unlike the < and >
        // operators.
        return radians.CompareTo(other.radians);
    }


    // IEquatable<Angle> members

    public override bool Equals(object other) {
        if (!(other is Angle)) {
            return false;
        }
        return Equals((Angle)other);
    }
    public bool Equals(Angle other) {
        return radians == other.radians;
    }
    public override int GetHashCode() {
        return radians.GetHashCode();
    }


    // Custom equality members

    public bool Near(Angle other, int allowedErrorInUnitsInLastPlace = 10) {
        // Applies the double Near to the radians with the same unit-in-last-place tolerance.
        return radians.Near(other.radians, allowedErrorInUnitsInLastPlace);
    }


    // IFormattable members

    public override string ToString() {
        // Null format and provider mean the general format in the current culture.
        return ToString(null, null);
    }
    public string ToString(string format, IFormatProvider formatProvider) {
        // Format strings apply to degrees: 45 degrees with "F1" under the invariant culture gives
        // 45.0.
        return Degrees.ToString(format, formatProvider);
    }

}

}
