/*
 * Four 16-bit unsigned integers as the plain public fields X, Y, Z and W, which Extensions reads
 * and writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct UShort4 {
    public ushort X;
    public ushort Y;
    public ushort Z;
    public ushort W;
}

}
