/*
 * Four 32-bit signed integers as the plain public fields X, Y, Z and W, which Extensions reads and
 * writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Int4 {
    public int X;
    public int Y;
    public int Z;
    public int W;
}

}
