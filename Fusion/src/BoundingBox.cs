/*
 * An axis-aligned box as its smallest and largest corners. Empty holds no point (its Min lies above
 * its Max), so merging it with a box gives that box. An empty box has its center at the origin and
 * a radius of zero.
 */
using System;
using System.Collections.Generic;

namespace Fusion {

[Serializable]
public struct BoundingBox {
    public static readonly BoundingBox Empty = new BoundingBox {
        Min = new Float3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity),
        Max = new Float3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity),
    };

    public Float3 Min;
    public Float3 Max;

    internal bool IsEmpty { get { return Min.X > Max.X || Min.Y > Max.Y || Min.Z > Max.Z; } }

    public Float3 Center { get { return IsEmpty ? new Float3() : (Min + Max) * 0.5f; } }

    /// <summary>
    /// Half the length of the diagonal: the radius of the sphere about the center that holds the
    /// box.
    /// </summary>
    public float Radius {
        get {
            var diagonal = Max - Min;
            return IsEmpty ? 0 : (float)Math.Sqrt(Vector.Dot(diagonal, diagonal)) / 2;
        }
    }

    public static BoundingBox FromPoints(IEnumerable<Float3> points) {
        var box = Empty;
        foreach (var p in points) {
            box.Min = new Float3(Math.Min(box.Min.X, p.X), Math.Min(box.Min.Y, p.Y), Math.Min(box.Min.Z, p.Z));
            box.Max = new Float3(Math.Max(box.Max.X, p.X), Math.Max(box.Max.Y, p.Y), Math.Max(box.Max.Z, p.Z));
        }
        return box;
    }

    public static BoundingBox Merge(BoundingBox a, BoundingBox b) {
        return new BoundingBox {
            Min = new Float3(Math.Min(a.Min.X, b.Min.X), Math.Min(a.Min.Y, b.Min.Y), Math.Min(a.Min.Z, b.Min.Z)),
            Max = new Float3(Math.Max(a.Max.X, b.Max.X), Math.Max(a.Max.Y, b.Max.Y), Math.Max(a.Max.Z, b.Max.Z)),
        };
    }
}

}
