/*
 * A colour as four bytes, the plain public fields R, G, B and A (255 opaque), which Extensions
 * reads and writes in binary in that order. Equality compares all four.
 */
using System;

namespace Fusion {

[Serializable]
public struct RGBA {
    public static readonly RGBA Aqua       = new RGBA(0, 255, 255, 255);
    public static readonly RGBA WhiteSmoke = new RGBA(245, 245, 245, 255);

    public byte R;
    public byte G;
    public byte B;
    public byte A;

    public RGBA(byte r, byte g, byte b, byte a) {
        R = r;
        G = g;
        B = b;
        A = a;
    }

    /// <summary>
    /// A gray: red, green and blue all take the value.
    /// </summary>
    public RGBA(byte gray, byte a = 255) : this(gray, gray, gray, a) {
    }

    public static bool operator == (RGBA a, RGBA b) {
        return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
    }
    public static bool operator != (RGBA a, RGBA b) {
        return !(a == b);
    }

    public override bool Equals(object other) {
        return other is RGBA && this == (RGBA)other;
    }
    public override int GetHashCode() {
        return R << 24 | G << 16 | B << 8 | A;
    }
}

}
