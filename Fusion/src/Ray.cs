/*
 * A ray from an origin along a direction. Intersects gives the distance along the ray, in units of
 * the direction's length, to the first point where the ray meets a box or a mesh, or null where it
 * misses; ray * distance is that point. Only hits at or ahead of the origin count.
 */
using System;

namespace Fusion {

[Serializable]
public struct Ray {
    public Float3 Origin;
    public Float3 Direction;

    public static Float3 operator * (Ray ray, float distance) {
        return ray.Origin + ray.Direction * distance;
    }

    /// <summary>
    /// The distance to where the ray enters the box, 0 if it starts inside.
    /// </summary>
    public float? Intersects(BoundingBox box) {
        if (box.IsEmpty) {
            return null;
        }
        // Slab test: the ray is within the box between its last entry into and its first exit
        // from the three pairs of parallel faces.
        float near = float.NegativeInfinity, far = float.PositiveInfinity;
        float[] origin = { Origin.X, Origin.Y, Origin.Z };
        float[] direction = { Direction.X, Direction.Y, Direction.Z };
        float[] min = { box.Min.X, box.Min.Y, box.Min.Z };
        float[] max = { box.Max.X, box.Max.Y, box.Max.Z };
        for (int i = 0; i < 3; i++) {
            if (direction[i] == 0) {
                if (origin[i] < min[i] || origin[i] > max[i]) {
                    return null;
                }
                continue;
            }
            float t1 = (min[i] - origin[i]) / direction[i];
            float t2 = (max[i] - origin[i]) / direction[i];
            near = Math.Max(near, Math.Min(t1, t2));
            far  = Math.Min(far, Math.Max(t1, t2));
        }
        if (near > far || far < 0) {
            return null;
        }
        return Math.Max(near, 0);
    }

    /// <summary>
    /// The distance to the nearest face of the mesh that the ray hits, from either side, at a point
    /// that none of the clip planes clips (see Plane); null clip planes clip nothing.
    /// </summary>
    public float? Intersects(TriangleMesh mesh, Plane[] clipPlanes) {
        float? nearest = null;
        foreach (var face in mesh.Faces) {
            // Moller-Trumbore: solves origin + t * direction = v1 + u * e1 + v * e2.
            var v1 = mesh.Points[face.X];
            var e1 = mesh.Points[face.Y] - v1;
            var e2 = mesh.Points[face.Z] - v1;
            var p = Vector.Cross(Direction, e2);
            float det = Vector.Dot(e1, p);
            if (det == 0) {
                continue;
            }
            var s = Origin - v1;
            float u = Vector.Dot(s, p) / det;
            if (u < 0 || u > 1) {
                continue;
            }
            var q = Vector.Cross(s, e1);
            float v = Vector.Dot(Direction, q) / det;
            if (v < 0 || u + v > 1) {
                continue;
            }
            float t = Vector.Dot(e2, q) / det;
            if (t < 0 || (nearest.HasValue && t >= nearest.Value) || IsClipped(this * t, clipPlanes)) {
                continue;
            }
            nearest = t;
        }
        return nearest;
    }

    private static bool IsClipped(Float3 point, Plane[] clipPlanes) {
        if (clipPlanes != null) {
            foreach (var plane in clipPlanes) {
                if (Vector.Dot(plane.Normal, point) - plane.Distance < 0) {
                    return true;
                }
            }
        }
        return false;
    }
}

}
