/*
 * Two 16-bit signed integers as the plain public fields X and Y, which Extensions reads and writes
 * in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Short2 {
    public short X;
    public short Y;
}

}
