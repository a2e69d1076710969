/*
 * Two single-precision numbers as the plain public fields X and Y, e.g. a point or a movement on
 * the screen, which Extensions reads and writes in binary in that order.
 */
using System;

namespace Fusion {

[Serializable]
public struct Float2 {
    public float X;
    public float Y;
}

}
