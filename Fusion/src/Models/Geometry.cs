/*
 * Holds one triangle mesh with its material, owning entity, per-vertex normals and bounding box,
 * all derived once in the constructor from the points and faces handed to the TriangleMesh base.
 * Equality compares the point and face sequences plus entity and material by value. The hash uses
 * only the counts and the entity and material hashes, so equal geometries always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Fusion.Extensions;

namespace Fusion.Models
{
    /// <summary>
    /// A geometry in the Fusion model, this is where the triangle
    /// mesh for an object is tracked.
    /// </summary>
    public sealed class Geometry : TriangleMesh, IEquatable<Geometry>
    {
        public Geometry(
            Entity entity,
            Material material,
            IReadOnlyList<Float3> points,
            IReadOnlyList<UShort3> faces
            )
            : base(points, faces)
        {
            // Vertex normals come from adding the normal of every face that uses a vertex and then
            // normalizing the sum; a vertex shared by faces with normals (0,0,1) and (1,0,0) ends
            // up with about (0.707,0,0.707).
            var normals = new Float3[points.Count];
            for (int i = 0, n = faces.Count; i < n; ++i)
            {
                var triangle = new Triangle
                {
                    V1 = points[faces[i].X],
                    V2 = points[faces[i].Y],
                    V3 = points[faces[i].Z]
                };
                var normal = triangle.Normal;
                normals[faces[i].X] += normal;
                normals[faces[i].Y] += normal;
                normals[faces[i].Z] += normal;
            }
            for (int i = 0, n = normals.Length; i < n; ++i)
            {
                normals[i] = Vector.Normalize(normals[i]);
            }
            Normals = normals;
            BoundingBox = BoundingBox.FromPoints(points);
            Material = material;
            Entity = entity;
        }

        public Entity Entity { get; private set; }

        public Material Material { get; private set; }

        public IReadOnlyList<Float3> Normals { get; private set; }

        public BoundingBox BoundingBox { get; private set; }

        public override int GetHashCode()
        {
            // Hashing counts instead of coordinates keeps the hash cheap, and it still agrees with
            // Equals because geometries with equal point and face sequences also have equal
            // counts.
            return HashCode.GetHashCode(
                Points.Count,
                Faces.Count,
                HashCode.GetHashCode(Entity),
                HashCode.GetHashCode(Material));
        }

        public override bool Equals(object other)
        {
            if (false == (other is Geometry))
            {
                return false;
            }
            return Equals((Geometry)other);
        }

        public bool Equals(Geometry other)
        {
            if (null == other)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            return
                Points.SequenceEqual(other.Points) &&
                Faces.SequenceEqual(other.Faces) &&
                Equals(Entity, other.Entity) &&
                Equals(Material, other.Material);
        }

        [Obsolete("This is part of the internal model API. Do not use!")]
        internal static void Index(Model model)
        {
        }
    }
}
