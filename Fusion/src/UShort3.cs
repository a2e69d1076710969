/*
 * Three 16-bit unsigned integers as the plain public fields X, Y and Z, which Extensions reads and
 * writes in binary in that order. A triangle face of a mesh keeps the indices of its three corner
 * points in one.
 */
using System;

namespace Fusion {

[Serializable]
public struct UShort3 {
    public ushort X;
    public ushort Y;
    public ushort Z;
}

}
