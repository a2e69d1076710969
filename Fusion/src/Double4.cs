/*
 * Four double-precision numbers as the plain public fields X, Y, Z and W, which Extensions reads
 * and writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Double4 {
    public double X;
    public double Y;
    public double Z;
    public double W;
}

}
