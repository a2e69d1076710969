/*
 * Tests the 3D model types. A model built in code is written to a stream and read back equal, with
 * groups, entities, materials and geometries linked again by reference. A stream that is cut short
 * or holds an unknown chunk code throws. The Rawbim reader offsets its points and remaps their
 * axes. The remaining tests cover entity states, the camera matrix and interpolation, and ray
 * picking against boxes and clip planes. Quad and Faces form one unit square of two triangles,
 * which Moved shifts along z.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Fusion.Models;
using Xunit;

namespace Fusion.Tests
{
	public class ModelTests
	{
		/// <summary>
		/// A unit square in the z = 0 plane, split by Faces into triangles 0-1-2 and 0-2-3.
		/// </summary>
		static readonly Float3[] Quad = { new Float3(0, 0, 0), new Float3(1, 0, 0), new Float3(1, 1, 0), new Float3(0, 1, 0) };
		static readonly UShort3[] Faces = { new UShort3 { X = 0, Y = 1, Z = 2 }, new UShort3 { X = 0, Y = 2, Z = 3 } };

		static Float3[] Moved(float z)
		{
			return Quad.Select(p => p + new Float3(0, 0, z)).ToArray();
		}

		static Model BuildModel()
		{
			// beam belongs to floor and column to no group. column has two geometries with
			// different materials, so reading back must rebuild both the group-to-entity links and
			// the entity-to-geometry links.
			var floor = new EntityGroup(Guid.NewGuid());
			var beam = new Entity(Guid.NewGuid(), EntityType.Beam, floor);
			var column = new Entity(Guid.NewGuid(), EntityType.Column, null);
			var steel = new Material(new RGBA(10, 20, 30, 255), true, true);
			var glass = new Material(new RGBA(200, 128), false, false);
			return new Model(Guid.NewGuid(), new[] { floor }, new[] { beam, column }, new[] { steel, glass }, new[]
			{
				new Geometry(beam, steel, Quad, Faces),
				new Geometry(column, glass, Moved(-3), Faces),
				new Geometry(column, steel, Moved(2), Faces),
			});
		}

		static byte[] ToBytes(Model model)
		{
			var stream = new MemoryStream();
			model.ToStream(stream);
			return stream.ToArray();
		}

		static Model FromBytes(byte[] bytes)
		{
			// Reads with Guid.Empty as the identifier, which matches the models built with
			// Guid.Empty below.
			return Model.FromStream(Guid.Empty, new MemoryStream(bytes));
		}

		[Fact]
		public void ModelBuiltInCodeReadsBackEqual()
		{
			var model = BuildModel();
			var read = Model.FromStream(model.Identifier, new MemoryStream(ToBytes(model)));

			// The two models are equal but not the same objects: the read objects are linked to
			// each other, not to the written ones.
			Assert.Equal(model, read);
			Assert.NotSame(model.Geometries[0], read.Geometries[0]);
			Assert.Same(read.EntityGroups[0], read.Entities[0].EntityGroup);
			Assert.Null(read.Entities[1].EntityGroup);
			Assert.Equal(new[] { read.Entities[0] }, read.EntityGroups[0].Entities);
			Assert.Equal(new[] { read.Geometries[1], read.Geometries[2] }, read.Entities[1].Geometries);
			Assert.Same(read.Materials[1], read.Geometries[1].Material);
			// The bounding box spans all geometries, with z running from -3 on the glass copy to 2
			// on the upper steel copy.
			Assert.Equal(new Float3(0, 0, -3), read.BoundingBox.Min);
			Assert.Equal(new Float3(1, 1, 2), read.BoundingBox.Max);
			// Normals are never passed to Geometry, yet the read geometry has them. For this
			// square, whose triangles wind counter-clockwise seen from +z, they point along +z.
			Assert.Equal(new Float3(0, 0, 1), read.Geometries[0].Normals[3]);
			Assert.Equal("Model " + model.Identifier, model.ToString());
		}

		[Fact]
		public void ModelWithNoEntitiesReadsBack()
		{
			var material = new Material(RGBA.Aqua, false, true);
			var model = new Model(Guid.Empty, new EntityGroup[0], new Entity[0], new[] { material }, new[] { new Geometry(null, null, Quad, Faces) });
			var read = FromBytes(ToBytes(model));

			Assert.Equal(model, read);
			// A null entity and a null material come back as null.
			Assert.Null(read.Geometries[0].Entity);
			Assert.Null(read.Geometries[0].Material);

			var empty = FromBytes(ToBytes(new Model(Guid.Empty, new EntityGroup[0], new Entity[0], new Material[0], new Geometry[0])));
			Assert.Empty(empty.Geometries);
			// With no geometries, the bounding box has radius 0.
			Assert.Equal(0, empty.BoundingBox.Radius);
		}

		[Fact]
		public void StreamCutShortThrows()
		{
			var bytes = ToBytes(BuildModel());
			// Without the closing chunk code the reader runs out of bytes.
			Assert.Throws<EndOfStreamException>(() => FromBytes(bytes.Take(bytes.Length - 1).ToArray()));
			// Cut after the last geometry's counts: 4 points and 2 faces cannot fit in no bytes.
			var ex = Assert.Throws<FormatException>(() => FromBytes(bytes.Take(bytes.Length - 4 - 4 * 12 - 2 * 6).ToArray()));
			// The reader rejects the point count before reading any points, so it throws
			// FormatException naming the count instead of running out of bytes.
			Assert.Equal("Invalid count: 4", ex.Message);
		}

		[Fact]
		public void UnknownChunkThrows()
		{
			var bytes = ToBytes(BuildModel());
			// The last four bytes hold the closing chunk code, and overwriting them gives the
			// reader a code it does not know.
			Encoding.ASCII.GetBytes("XX01").CopyTo(bytes, bytes.Length - 4);
			var ex = Assert.Throws<FormatException>(() => FromBytes(bytes));
			Assert.Equal("Unknown code: XX01", ex.Message);
		}

		[Fact]
		public void FromRawbimReadsTrianglesInItsCoordinateSystem()
		{
			var id = Guid.NewGuid();
			var stream = new MemoryStream();
			using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
			{
				writer.Write(1);
				writer.Write(id.ToByteArray());
				writer.Write((int)EntityType.Slab);
				writer.Write(1);
				writer.Write(new byte[] { 90, 90, 90, 128 });
				writer.Write(true);
				writer.Write(1);
				writer.Write(0);
				writer.Write(0);
				foreach (var d in new double[] { 100, 200, 300 }) writer.Write(d);
				writer.Write(3);
				foreach (var f in new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 2 }) writer.Write(f);
				writer.Write(1);
				foreach (ushort i in new ushort[] { 0, 1, 2 }) writer.Write(i);
			}
			stream.Position = 0;

			var model = Model.FromRawbim(Guid.Empty, stream);

			var geometry = model.Geometries.Single();
			Assert.Equal(new Entity(id, EntityType.Slab, null), geometry.Entity);
			Assert.Equal(new Material(new RGBA(90, 128), true, true), geometry.Material);
			// The three doubles are added to each point, then y and z are swapped and the new z
			// negated. For example, (0, 1, 2) + (100, 200, 300) = (100, 201, 302), which lands at
			// (100, 302, -201).
			Assert.Equal(new[] { new Float3(100, 300, -200), new Float3(101, 300, -200), new Float3(100, 302, -201) }, geometry.Points);
			Assert.Empty(model.EntityGroups);
		}

		[Fact]
		public void EntityStatesKeepStateAndTellOfChanges()
		{
			var model = BuildModel();
			var states = new EntityStates();
			int changes = 0;
			states.EntityStatesChanged += (s, e) => changes++;

			states[model.Entities[0]] = EntityState.Selected;
			states.DefaultState = EntityState.Ghosted;
			// An entity with no state of its own reads as DefaultState. Clear drops the per-entity
			// states, so entity 0 then reads Ghosted too. The five calls raise the event three
			// times in all.
			Assert.Equal(EntityState.Selected, states[model.Entities[0]]);
			Assert.Equal(EntityState.Ghosted, states[model.Entities[1]]);

			states.Clear();
			states.Clear();
			states.DefaultState = EntityState.Ghosted;
			Assert.Equal(EntityState.Ghosted, states[model.Entities[0]]);
			Assert.Equal(3, changes);
		}

		[Fact]
		public void CameraMatrixPlacesTheCamera()
		{
			var camera = new Camera(new Float3(1, 2, 3), new Float3(0, 0, 10), -90, 90, 60, 1);
			var matrix = camera.ToMatrix();

			// Pitched down by 90 degrees the camera sits above its position, looking down.
			AssertClose(new Float3(1, 12, 3), matrix.Column4.XYZ);
			AssertClose(new Float3(0, 1, 0), matrix.Column3.XYZ);
			// A matrix times its affine inverse must be identity, with no translation and ones on
			// the diagonal.
			var identity = matrix * Matrix.InvertAffine(matrix);
			AssertClose(new Float3(0, 0, 0), identity.Column4.XYZ);
			AssertClose(new Float3(1, 1, 1), new Float3(identity.M11, identity.M22, identity.M33));
		}

		static void AssertClose(Float3 expected, Float3 actual)
		{
			Assert.Equal(expected.X, actual.X, 5);
			Assert.Equal(expected.Y, actual.Y, 5);
			Assert.Equal(expected.Z, actual.Z, 5);
		}

		[Fact]
		public void CamerasInterpolateAndCompareWithinUnitsInLastPlace()
		{
			var a = new Camera(new Float3(0, 0, 0), new Float3(0, 0, 4), 0, 350, 40, 1);
			var b = new Camera(new Float3(4, 0, 0), new Float3(0, 0, 8), -40, 10, 60, 3);

			// Each part moves a quarter of the way. Position 0→4 gives 1, offset z 4→8 gives 5,
			// field of view 40→60 gives 45, and scale 1→3 gives 1.5. Yaw gives 350 + 0.25 × (10 −
			// 350) = 265.
			var c = Camera.Interpolate(a, b, 0.25f);
			Assert.Equal(new Float3(1, 0, 0), c.Position);
			Assert.Equal(new Float3(0, 0, 5), c.Offset);
			Assert.Equal(45, c.FieldOfView.Degrees, 10);
			Assert.Equal(1.5f, c.ScaleFactor);
			Assert.Equal(265, c.Yaw.Degrees, 10);
			// When the first field of view is 0, the result takes the second one, 60, instead of
			// 30 at halfway.
			Assert.Equal(60, Camera.Interpolate(new Camera { FieldOfView = 0 }, b, 0.5f).FieldOfView.Degrees, 10);

			var nudged = a;
			// 1e-44 is a few units in the last place above zero, so the cameras differ but are
			// near. A scale change of 0.001 spans many units and is not near.
			nudged.Position.X = 1e-44f;
			Assert.NotEqual(a, nudged);
			Assert.True(a.Near(nudged));
			nudged.ScaleFactor = 1.001f;
			Assert.False(a.Near(nudged));
		}

		[Fact]
		public void RayPicksTheNearestFaceThatNoClipPlaneCuts()
		{
			var near = new Geometry(null, null, Moved(2), Faces);
			var far = new Geometry(null, null, Moved(-3), Faces);
			var ray = new Ray { Origin = new Float3(0.25f, 0.5f, 10), Direction = new Float3(0, 0, -1) };

			// The ray starts at z 10 and heads down, so it meets the near square at z 2 after 8
			// units and the far one at z -3 after 13. An array of default planes clips nothing.
			Assert.Equal(8, ray.Intersects(near.BoundingBox));
			Assert.Equal(8, ray.Intersects(near, new Plane[3]));
			// Multiplying a ray by t gives the point t units along it.
			Assert.Equal(new Float3(0.25f, 0.5f, 2), ray * 8);
			var clipAboveZero = new Plane { Normal = new Float3(0, 0, -1), Distance = 0 };
			// clipAboveZero cuts away the face at z 2 but keeps the one at z -3, so the ray passes
			// through to the far face.
			Assert.Null(ray.Intersects(near, new[] { clipAboveZero }));
			Assert.Equal(13, ray.Intersects(far, new[] { clipAboveZero }));
			// A ray at x 5, y 5 misses the unit-square box and gives null.
			Assert.Null(new Ray { Origin = new Float3(5, 5, 10), Direction = new Float3(0, 0, -1) }.Intersects(far.BoundingBox));
		}
	}
}
