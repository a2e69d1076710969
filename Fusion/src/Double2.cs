/*
 * Two double-precision numbers as the plain public fields X and Y, which Extensions reads and
 * writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Double2 {
    public double X;
    public double Y;
}

}
