/*
 * Two 16-bit unsigned integers as the plain public fields X and Y, which Extensions reads and
 * writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct UShort2 {
    public ushort X;
    public ushort Y;
}

}
