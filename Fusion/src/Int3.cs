/*
 * Three 32-bit signed integers as the plain public fields X, Y and Z, which Extensions reads and
 * writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Int3 {
    public int X;
    public int Y;
    public int Z;
}

}
