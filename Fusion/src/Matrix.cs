/*
 * Builds, combines and inverts Float4x4 matrices for column vectors, in a right-handed space where
 * a camera looks down its negative Z axis: Translate, RotateX and RotateY for a model or camera
 * matrix, Projection for the view's projection, Transform to apply one to a Float4, Invert for any
 * matrix and InvertAffine for one whose last row is 0 0 0 1. A singular matrix inverts to
 * infinities or NaN.
 */
using System;

namespace Fusion {

public static class Matrix {

    public static Float4x4 Translate(Float3 offset) {
        var m = new Float4x4(1);
        m.M14 = offset.X;
        m.M24 = offset.Y;
        m.M34 = offset.Z;
        return m;
    }

    /// <summary>
    /// Rotates about the X axis; a positive angle turns Y towards Z.
    /// </summary>
    public static Float4x4 RotateX(Angle angle) {
        float c = (float)angle.Cos, s = (float)angle.Sin;
        var m = new Float4x4(1);
        m.M22 = c; m.M23 = -s;
        m.M32 = s; m.M33 = c;
        return m;
    }

    /// <summary>
    /// Rotates about the Y axis; a positive angle turns Z towards X.
    /// </summary>
    public static Float4x4 RotateY(Angle angle) {
        float c = (float)angle.Cos, s = (float)angle.Sin;
        var m = new Float4x4(1);
        m.M11 = c;  m.M13 = s;
        m.M31 = -s; m.M33 = c;
        return m;
    }

    /// <summary>
    /// Maps camera space to clip space for a frame of the given size in pixels. With a positive
    /// field of view and scale factor (Camera.IsPerspective) it is a perspective projection whose
    /// vertical field of view is narrowed by the scale factor; otherwise it is orthographic, with
    /// one unit spanning scaleFactor pixels. Depths from near to far map to -1 to 1.
    /// </summary>
    public static Float4x4 Projection(float width, float height, Angle fieldOfView, float scaleFactor, float near, float far) {
        var m = new Float4x4();
        if (fieldOfView > 0 && scaleFactor > 0) {
            float f = scaleFactor / (float)(fieldOfView / 2).Tan;
            m.M11 = f * height / width;
            m.M22 = f;
            m.M33 = (far + near) / (near - far);
            m.M34 = 2 * far * near / (near - far);
            m.M43 = -1;
        } else {
            m.M11 = 2 * scaleFactor / width;
            m.M22 = 2 * scaleFactor / height;
            m.M33 = -2 / (far - near);
            m.M34 = -(far + near) / (far - near);
            m.M44 = 1;
        }
        return m;
    }

    public static Float4 Transform(Float4x4 m, Float4 v) {
        return new Float4(
            m.M11 * v.X + m.M12 * v.Y + m.M13 * v.Z + m.M14 * v.W,
            m.M21 * v.X + m.M22 * v.Y + m.M23 * v.Z + m.M24 * v.W,
            m.M31 * v.X + m.M32 * v.Y + m.M33 * v.Z + m.M34 * v.W,
            m.M41 * v.X + m.M42 * v.Y + m.M43 * v.Z + m.M44 * v.W);
    }

    public static Float4x4 Invert(Float4x4 m) {
        // Gauss-Jordan elimination with partial pivoting, reducing m to the identity while the
        // same row operations turn the identity into the inverse.
        double[,] a = {
            { m.M11, m.M12, m.M13, m.M14 },
            { m.M21, m.M22, m.M23, m.M24 },
            { m.M31, m.M32, m.M33, m.M34 },
            { m.M41, m.M42, m.M43, m.M44 },
        };
        double[,] r = { { 1, 0, 0, 0 }, { 0, 1, 0, 0 }, { 0, 0, 1, 0 }, { 0, 0, 0, 1 } };
        for (int c = 0; c < 4; c++) {
            int p = c;
            for (int i = c + 1; i < 4; i++) {
                if (Math.Abs(a[i, c]) > Math.Abs(a[p, c])) {
                    p = i;
                }
            }
            for (int j = 0; j < 4; j++) {
                double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t;
                t = r[c, j]; r[c, j] = r[p, j]; r[p, j] = t;
            }
            double d = a[c, c];
            for (int j = 0; j < 4; j++) {
                a[c, j] /= d;
                r[c, j] /= d;
            }
            for (int i = 0; i < 4; i++) {
                double f = a[i, c];
                if (i != c && f != 0) {
                    for (int j = 0; j < 4; j++) {
                        a[i, j] -= f * a[c, j];
                        r[i, j] -= f * r[c, j];
                    }
                }
            }
        }
        return new Float4x4 {
            M11 = (float)r[0, 0], M12 = (float)r[0, 1], M13 = (float)r[0, 2], M14 = (float)r[0, 3],
            M21 = (float)r[1, 0], M22 = (float)r[1, 1], M23 = (float)r[1, 2], M24 = (float)r[1, 3],
            M31 = (float)r[2, 0], M32 = (float)r[2, 1], M33 = (float)r[2, 2], M34 = (float)r[2, 3],
            M41 = (float)r[3, 0], M42 = (float)r[3, 1], M43 = (float)r[3, 2], M44 = (float)r[3, 3],
        };
    }

    public static Float4x4 InvertAffine(Float4x4 m) {
        // The inverse of [A t; 0 1] is [A' -A't; 0 1], A' the inverse of the 3x3 part by its
        // adjugate over its determinant.
        float c11 = m.M22 * m.M33 - m.M23 * m.M32;
        float c12 = m.M23 * m.M31 - m.M21 * m.M33;
        float c13 = m.M21 * m.M32 - m.M22 * m.M31;
        float det = m.M11 * c11 + m.M12 * c12 + m.M13 * c13;
        var r = new Float4x4(1) {
            M11 = c11 / det,
            M12 = (m.M13 * m.M32 - m.M12 * m.M33) / det,
            M13 = (m.M12 * m.M23 - m.M13 * m.M22) / det,
            M21 = c12 / det,
            M22 = (m.M11 * m.M33 - m.M13 * m.M31) / det,
            M23 = (m.M13 * m.M21 - m.M11 * m.M23) / det,
            M31 = c13 / det,
            M32 = (m.M12 * m.M31 - m.M11 * m.M32) / det,
            M33 = (m.M11 * m.M22 - m.M12 * m.M21) / det,
        };
        r.M14 = -(r.M11 * m.M14 + r.M12 * m.M24 + r.M13 * m.M34);
        r.M24 = -(r.M21 * m.M14 + r.M22 * m.M24 + r.M23 * m.M34);
        r.M34 = -(r.M31 * m.M14 + r.M32 * m.M24 + r.M33 * m.M34);
        return r;
    }

}

}
