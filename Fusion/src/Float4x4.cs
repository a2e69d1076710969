/*
 * A 4x4 single-precision matrix as the plain public fields M11 to M44, the first digit the row and
 * the second the column. It transforms column vectors (Matrix.Transform), so a translation sits in
 * the fourth column and in a product a * b the matrix b applies first. Extensions reads and writes
 * it in binary column by column. Matrix builds and inverts these.
 */
using System;

namespace Fusion {

[Serializable]
public struct Float4x4 {
    public float M11, M12, M13, M14;
    public float M21, M22, M23, M24;
    public float M31, M32, M33, M34;
    public float M41, M42, M43, M44;

    /// <summary>
    /// A matrix with the value on its diagonal and zero elsewhere: 1 gives the identity.
    /// </summary>
    public Float4x4(float diagonal) : this() {
        M11 = M22 = M33 = M44 = diagonal;
    }

    public Float4 Column1 { get { return new Float4(M11, M21, M31, M41); } }
    public Float4 Column2 { get { return new Float4(M12, M22, M32, M42); } }
    public Float4 Column3 { get { return new Float4(M13, M23, M33, M43); } }
    public Float4 Column4 { get { return new Float4(M14, M24, M34, M44); } }

    public static Float4x4 operator * (Float4x4 a, Float4x4 b) {
        return new Float4x4 {
            M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
            M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
            M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
            M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
            M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
            M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
            M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
            M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
            M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
            M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
            M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
            M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
            M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
            M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
            M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
            M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44,
        };
    }
}

}
