/*
 * Three 16-bit signed integers as the plain public fields X, Y and Z, which Extensions reads and
 * writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Short3 {
    public short X;
    public short Y;
    public short Z;
}

}
