/*
 * Four 16-bit signed integers as the plain public fields X, Y, Z and W, which Extensions reads and
 * writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Short4 {
    public short X;
    public short Y;
    public short Z;
    public short W;
}

}
