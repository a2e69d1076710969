/*
 * Four single-precision numbers as the plain public fields X, Y, Z and W, which Extensions reads
 * and writes in binary in that order: a homogeneous point (W 1) or direction (W 0), or a column of
 * a Float4x4. XYZ drops W.
 */
using System;

namespace Fusion {

[Serializable]
public struct Float4 {
    public float X;
    public float Y;
    public float Z;
    public float W;

    public Float4(float x, float y, float z, float w) {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }

    public Float3 XYZ { get { return new Float3(X, Y, Z); } }
}

}
