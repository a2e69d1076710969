/*
 * Vector arithmetic on Float3: dot and cross products and normalizing to unit length.
 */
using System;

namespace Fusion {

public static class Vector {

    public static float Dot(Float3 a, Float3 b) {
        return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    }

    public static Float3 Cross(Float3 a, Float3 b) {
        return new Float3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    }

    /// <summary>
    /// The vector scaled to length 1; the zero vector, which has no direction, stays zero.
    /// </summary>
    public static Float3 Normalize(Float3 v) {
        float length = (float)Math.Sqrt(Dot(v, v));
        return length == 0 ? v : v * (1 / length);
    }

}

}
