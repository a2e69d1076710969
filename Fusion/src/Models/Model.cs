using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using static Fusion.Extensions;

namespace Fusion.Models
{
    /// <summary>
    /// A 3D model consisting of geometries (3D meshes).
    /// The model is the central structure in Fusion.
    /// </summary>
    public sealed class Model : IEquatable<Model>
    {
        public Model
        (
            Guid identifier,
            IReadOnlyList<EntityGroup> entityGroups,
            IReadOnlyList<Entity> entities,
            IReadOnlyList<Material> materials,
            IReadOnlyList<Geometry> geometries
        )
        {
            if (null == entityGroups)
            {
                throw new ArgumentNullException("entityGroups");
            }
            if (null == entities)
            {
                throw new ArgumentNullException("entities");
            }
            if (null == materials)
            {
                throw new ArgumentNullException("materials");
            }
            if (null == geometries)
            {
                throw new ArgumentNullException("geometries");
            }
            Identifier = identifier;
            EntityGroups = entityGroups;
            Entities = entities;
            Materials = materials;
            Geometries = geometries;
            BoundingBox = BoundingBox.Empty;
            foreach (var geometry in geometries)
            {
                BoundingBox = BoundingBox.Merge(BoundingBox, geometry.BoundingBox);
            }
            EntityGroup.Index(this);
            Entity.Index(this);
            Material.Index(this);
            Geometry.Index(this);
        }

        /// <summary>
        /// Gets the identifier for the model. This identifier is
        /// used to short-circuit equality comparison (by the equality
        /// check first comparing identifiers and only if that matches
        /// performs a full test) and has no other use. This identifier
        /// should be unique, but it is not an error to have models
        /// with non-unique identifiers - the check becomes a bit
        /// slower then.
        /// </summary>
        public Guid Identifier { get; private set; }

        /// <summary>
        /// Gets the entity groups in the model. The groups must
        /// be sorted in the order they are to be drawn. An empty
        /// list is accepted.
        /// </summary>
        /// <value>The entity groups.</value>
        public IReadOnlyList<EntityGroup> EntityGroups { get; private set; }

        /// <summary>
        /// Gets the entities in the model. The entities must
        /// be sorted in the order they are to be drawn. An empty
        /// list is accepted but then this model has no geometries.
        /// </summary>
        /// <value>The entities.</value>
        public IReadOnlyList<Entity> Entities { get; private set; }

        /// <summary>
        /// Gets the materials in the model. The materials must
        /// be sorted in the order they are to be drawn. An empty
        /// list is accepted but then this model has no geometries.
        /// </summary>
        /// <value>The materials.</value>
        public IReadOnlyList<Material> Materials { get; private set; }

        /// <summary>
        /// Gets the geometries in the model. The geometries must
        /// be sorted in the order they are to be drawn. An empty
        /// list is accepted but then this model has no geometries.
        /// </summary>
        /// <value>The geometries.</value>
        public IReadOnlyList<Geometry> Geometries { get; private set; }

        /// <summary>
        /// Gets the bounding box for all geometry in the model.
        /// </summary>
        /// <value>The bounding box.</value>
        public BoundingBox BoundingBox { get; private set; }

        /// <summary>
        /// Constructs a model from a raw set of triangles
        ///
        /// This function does *not* perform any validation
        /// on the input so may cause an exception to be thrown if the
        /// input is invalid. When the caller writes the binary data it
        /// is guaranteed that the data in the model matches what can
        /// be read back from the binary data.
        /// </summary>
        public static Model FromRawbim
        (
            Guid identifier,
            Stream source,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            using (var reader = new BinaryReader(source, Encoding.UTF8, true))
            {
                // Read all IDs
                var numberOfIds = CheckCount(reader, reader.ReadInt32());
                var ids = new Entity[numberOfIds];
                for (int i = 0; i < numberOfIds; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var id = reader.ReadGuid();
                    var ifcType = (EntityType)reader.ReadInt32();
                    ids[i] = new Entity(id, ifcType, null);
                }
                // Read color palette, read into separate array because
                // it is used by triangles as also read here for simplicity
                var numberOfColors = CheckCount(reader, reader.ReadInt32());
                var colors = new Material[numberOfColors];
                for (int i = 0; i < numberOfColors; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var r = reader.ReadByte();
                    var g = reader.ReadByte();
                    var b = reader.ReadByte();
                    var a = reader.ReadByte();
                    var doubleSided = reader.ReadBoolean();
                    colors[i] = new Material(new RGBA(b, g, r, a), doubleSided, true);
                }
                // Read all triangles
                var numberOfTriangles = CheckCount(reader, reader.ReadInt32());
                var geometries = new Geometry[numberOfTriangles];
                for (int i = 0; i < numberOfTriangles; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var entity = ids[reader.ReadInt32()];
                    var material = colors[reader.ReadInt32()];
                    var offset = (Float3)reader.ReadDouble3();
                    var numberOfVertices = CheckCount(reader, reader.ReadInt32());
                    var vertices = new Float3[numberOfVertices];
                    for (int j = 0; j < numberOfVertices; ++j)
                    {
                        //// Float (not double) is enough for these
                        //// coordinates, because they are relative
                        //// to a local origin. Also note that the
                        //// coordinate system has a different sign.
                        var vertex = offset + reader.ReadFloat3();
                        vertices[j] = new Float3(vertex.X, vertex.Z, -vertex.Y);
                    }
                    var numberOfFaces = CheckCount(reader, reader.ReadInt32());
                    var faces = new UShort3[numberOfFaces];
                    for (int j = 0; j < numberOfFaces; ++j)
                    {
                        faces[j] = reader.ReadUShort3();
                    }
                    geometries[i] = new Geometry(entity, material, vertices, faces);
                }
                return new Model(
                    identifier,
                    //// no entity groups in rawbim files
                    new EntityGroup[0],
                    ids,
                    colors,
                    geometries);
            }
        }

        /// <summary>
        /// Gets a model from an already opened stream.
        /// </summary>
        public static Model FromStream
        (
            Guid identifier,
            Stream stream,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            if (null == stream)
            {
                throw new ArgumentNullException("stream");
            }
            using (var reader = new BinaryReader(stream, Encoding.UTF8, true))
            {
                var entityGroups = new List<EntityGroup>();
                var entities = new List<Entity>();
                var materials = new List<Material>();
                var geometries = new List<Geometry>();
                for (var code = reader.ReadFourCC(); code != DONE; code = reader.ReadFourCC())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    if (code == GR01)
                    {
                        var groupIdentifier = reader.ReadGuid();
                        entityGroups.Add(new EntityGroup(groupIdentifier));
                    }
                    else if (code == EN01)
                    {
                        var entityIdentifier = reader.ReadGuid();
                        var entityType = (EntityType)reader.ReadPackedInt32();
                        var entityEntityGroup = entityGroups.GetValueOrDefault(reader.ReadPackedInt32());
                        entities.Add(new Entity(entityIdentifier, entityType, entityEntityGroup));
                    }
                    else if (code == MA01)
                    {
                        var color = reader.ReadRGBA();
                        var doubleSided = reader.ReadBoolean();
                        var enableLighting = reader.ReadBoolean();
                        materials.Add(new Material(color, doubleSided, enableLighting));
                    }
                    else if (code == GE01)
                    {
                        var geometryEntity = entities.GetValueOrDefault(reader.ReadPackedInt32());
                        var geometryMaterial = materials.GetValueOrDefault(reader.ReadPackedInt32());

                        var positionCount = CheckCount(reader, reader.ReadPackedInt32());
                        var faceCount = CheckCount(reader, reader.ReadPackedInt32());

                        var points = new Float3[positionCount];
                        var faces = new UShort3[faceCount];

                        for (var i = 0; i < points.Length; i++)
                        {
                            points[i] = reader.ReadFloat3();
                        }
                        for (var i = 0; i < faces.Length; i++)
                        {
                            faces[i] = reader.ReadUShort3();
                        }
                        geometries.Add(new Geometry(
                            geometryEntity,
                            geometryMaterial,
                            points, faces));
                    }
                    else
                    {
                        throw new FormatException("Unknown code: " + code);
                    }
                }
                return new Model(identifier, entityGroups.ToArray(), entities.ToArray(), materials.ToArray(), geometries.ToArray());
            }
        }

        /// <summary>
        /// Returns a <see cref="int"/> that represents a hash-code for
        /// the current instance.
        /// </summary>
        /// <returns>A <see cref="int"/> that represents a hash-code for
        /// the current instance.</returns>
        public override int GetHashCode()
        {
            return Identifier.GetHashCode();
        }

        /// <summary>
        /// Determines whether the specified instance is equal to this
        /// instance. 
        /// </summary>
        /// <param name="other">The object to compare with this instance.</param>
        /// <returns><c>true</c> if the models are identical, <c>false</c> otherwise.</returns>
        public override bool Equals(object other)
        {
            if (false == (other is Model))
            {
                return false;
            }
            return Equals((Model)other);
        }

        public bool Equals(Model other)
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
                Identifier == other.Identifier &&
                EntityGroups.SequenceEqual(other.EntityGroups) &&
                Entities.SequenceEqual(other.Entities) &&
                Materials.SequenceEqual(other.Materials) &&
                Geometries.SequenceEqual(other.Geometries);
        }

        /// <summary>
        /// Serializes the model in the format read by <see cref="FromStream"/>.
        /// Due to number of bytes for headers up to about 15 bytes
        /// may be added to the size of the model plus any for groups
        /// and entities without geometries.
        /// </summary>
        public void ToStream
        (
            Stream stream,
            CancellationToken cancellationToken = default(CancellationToken)
        )
        {
            if (null == stream)
            {
                throw new ArgumentNullException("stream");
            }
            using (var writer = new BinaryWriter(stream, Encoding.UTF8, true))
            {
                var groupToId = new Dictionary<EntityGroup, int>(EntityGroups.Count);
                for (int i = 0, n = EntityGroups.Count; i < n; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var entityGroup = EntityGroups[i];
                    writer.Write(GR01);
                    writer.Write(entityGroup.Identifier);
                    groupToId.TryAdd(entityGroup, i);
                }
                var entityToId = new Dictionary<Entity, int>(Entities.Count);
                for (int i = 0, n = Entities.Count; i < n; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var entity = Entities[i];
                    writer.Write(EN01);
                    writer.Write(entity.Identifier);
                    writer.WritePackedInt32((int)entity.EntityType);
                    writer.WritePackedInt32(groupToId.GetValueOrDefault(entity.EntityGroup, -1));
                    entityToId.TryAdd(entity, i);
                }
                var materialToId = new Dictionary<Material, int>(Materials.Count);
                for (int i = 0, n = Materials.Count; i < n; ++i)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var material = Materials[i];
                    writer.Write(MA01);
                    writer.Write(material.Color);
                    writer.Write(material.DoubleSided);
                    writer.Write(material.EnableLighting);
                    materialToId.TryAdd(material, i);
                }
                foreach (var geometry in Geometries)
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    writer.Write(GE01);
                    writer.WritePackedInt32(entityToId.GetValueOrDefault(geometry.Entity, -1));
                    writer.WritePackedInt32(materialToId.GetValueOrDefault(geometry.Material, -1));
                    writer.WritePackedInt32(geometry.Points.Count);
                    writer.WritePackedInt32(geometry.Faces.Count);
                    foreach (var point in geometry.Points)
                    {
                        writer.Write(point);
                    }
                    foreach (var face in geometry.Faces)
                    {
                        writer.Write(face);
                    }
                }
                writer.Write(DONE);
            }
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current
        /// <see cref="Model"/>. The exact value is not defined and
        /// should not be relied on, it may e.g. change in future versions.
        /// It is useful for debug, logging and similar purposes where
        /// a friendly name is useful.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current
        /// <see cref="Model"/>.
        /// </returns>
        public override string ToString()
        {
            return "Model {0}".FormatInvariant(Identifier);
        }

        private static int CheckCount(BinaryReader reader, int count)
        {
            var stream = reader.BaseStream;
            if (count < 0 || (stream.CanSeek && count > stream.Length - stream.Position))
            {
                throw new FormatException("Invalid count: " + count);
            }
            return count;
        }

        private static readonly FourCC GR01 = new FourCC("GR01");
        private static readonly FourCC EN01 = new FourCC("EN01");
        private static readonly FourCC MA01 = new FourCC("MA01");
        private static readonly FourCC GE01 = new FourCC("GE01");
        private static readonly FourCC DONE = new FourCC("DONE");
    }
}
