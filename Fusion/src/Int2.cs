/*
 * Two 32-bit signed integers as the plain public fields X and Y, which Extensions reads and writes
 * in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Int2 {
    public int X;
    public int Y;
}

}
