/*
 * Three double-precision numbers as the plain public fields X, Y and Z, which Extensions reads and
 * writes in binary in that order. The explicit conversion to Float3 rounds each to single
 * precision.
 */
using System;

namespace Fusion {

[Serializable]
public struct Double3 {
    public double X;
    public double Y;
    public double Z;

    public static explicit operator Float3(Double3 v) {
        return new Float3((float)v.X, (float)v.Y, (float)v.Z);
    }
}

}
