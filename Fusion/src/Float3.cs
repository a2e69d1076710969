/*
 * Three single-precision numbers as the plain public fields X, Y and Z: a point or a direction in
 * a model. The operators work component by component; equality compares the fields exactly, while
 * Near allows a rounding tolerance on each. Extensions reads and writes the fields in binary in
 * that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Float3 : IEquatable<Float3>, INear<Float3> {
    public float X;
    public float Y;
    public float Z;

    public Float3(float x, float y, float z) {
        X = x;
        Y = y;
        Z = z;
    }


    // Logical operator overloads

    public static bool operator == (Float3 a, Float3 b) {
        return a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    }
    public static bool operator != (Float3 a, Float3 b) {
        return a.X != b.X || a.Y != b.Y || a.Z != b.Z;
    }


    // Arithmetic operator overloads

    public static Float3 operator + (Float3 a, Float3 b) {
        return new Float3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    }
    public static Float3 operator - (Float3 a, Float3 b) {
        return new Float3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }
    public static Float3 operator * (Float3 a, float b) {
        return new Float3(a.X * b, a.Y * b, a.Z * b);
    }


    // IEquatable<Float3> members

    public override bool Equals(object other) {
        return other is Float3 && Equals((Float3)other);
    }
    public bool Equals(Float3 other) {
        return this == other;
    }
    public override int GetHashCode() {
        return HashCode.GetHashCode(X.GetHashCode(), Y.GetHashCode(), Z.GetHashCode());
    }


    // Custom equality members

    public bool Near(Float3 other, int allowedErrorInUnitsInLastPlace = 10) {
        return X.Near(other.X, allowedErrorInUnitsInLastPlace) &&
               Y.Near(other.Y, allowedErrorInUnitsInLastPlace) &&
               Z.Near(other.Z, allowedErrorInUnitsInLastPlace);
    }

}

}
