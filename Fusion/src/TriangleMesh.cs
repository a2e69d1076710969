/*
 * A mesh of triangles: the points, and the faces that each hold the indices of three of the points.
 * Ray.Intersects picks the nearest face that a ray hits.
 */
using System;
using System.Collections.Generic;

namespace Fusion {

public class TriangleMesh {

    public TriangleMesh(IReadOnlyList<Float3> points, IReadOnlyList<UShort3> faces) {
        if (points == null) {
            throw new ArgumentNullException("points");
        }
        if (faces == null) {
            throw new ArgumentNullException("faces");
        }
        Points = points;
        Faces  = faces;
    }

    public IReadOnlyList<Float3>  Points { get; private set; }
    public IReadOnlyList<UShort3> Faces  { get; private set; }

}

}
