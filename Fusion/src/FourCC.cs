/*
 * A four-character code, such as the chunk codes of a model stream ("GR01"), as the four bytes B1
 * to B4, which Extensions reads and writes in binary in that order. Built from a string of four
 * ASCII characters; its text is those four characters again.
 */
using System;

namespace Fusion {

[Serializable]
public struct FourCC {
    public byte B1;
    public byte B2;
    public byte B3;
    public byte B4;

    public FourCC(string code) {
        if (code == null || code.Length != 4) {
            throw new ArgumentException("A four-character code needs four characters.", "code");
        }
        B1 = (byte)code[0];
        B2 = (byte)code[1];
        B3 = (byte)code[2];
        B4 = (byte)code[3];
    }

    public static bool operator == (FourCC a, FourCC b) {
        return a.B1 == b.B1 && a.B2 == b.B2 && a.B3 == b.B3 && a.B4 == b.B4;
    }
    public static bool operator != (FourCC a, FourCC b) {
        return !(a == b);
    }

    public override bool Equals(object other) {
        return other is FourCC && this == (FourCC)other;
    }
    public override int GetHashCode() {
        return B1 << 24 | B2 << 16 | B3 << 8 | B4;
    }

    public override string ToString() {
        return new string(new[] { (char)B1, (char)B2, (char)B3, (char)B4 });
    }
}

}
