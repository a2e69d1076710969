using System;
using System.Collections.Generic;
using System.Linq;
using static Fusion.Extensions;

namespace Fusion.Models
{
    /// <summary>
    /// An entity describes the physical or abstract entity that a
    /// <see cref="Geometry"/> belongs to. The relationship between
    /// <see cref="Geometry"/> and <see cref="Entity"/> is many-to-one,
    /// each geometry belongs to at most 1 entity, but the entity may
    /// have multiple geometries.
    /// </summary>
    public sealed class Entity : IEquatable<Entity>
    {
        private Geometry[] geometries = Empty;

        /// <summary>
        /// Gets the identifier of the entity. The identifier is a
        /// <see cref="Guid"/> and must be unique at least within the
        /// scope of a model.
        /// </summary>
        public Guid Identifier { get; private set; }
        //// Identifier is a Guid, not string, to make the binary format
        //// simpler and more compact, and because we - at the moment at
        //// least - do not have any need for treating IDs as free-form
        //// strings.

        /// <summary>
        /// Gets the type of the entity. The type is an <see cref="EntityType"/>
        /// and closely matches Industry Foundation Classes (IFC) types.
        /// </summary>
        public EntityType EntityType { get; private set; }

        /// <summary>
        /// Gets the group that the entity belongs to. Each entity may belong
        /// to at most one group, but a group may have multiple entities. This
        /// property is optional, but if present must not be <c>null</c>. The
        /// relationship entity-to-group is many-to-one.
        /// </summary>
        public EntityGroup EntityGroup { get; private set; }
        //// Entity-to-group should only be set at creation time because
        //// making it mutable requires editing other readonly objects'
        //// lists (group's entities etc.). It is anyway not recommended
        //// to mutate *any* properties of Model, Geometry etc., but
        //// this particular property makes the model easier to edit if
        //// more drastic measures can be taken when creating models.

        /// <summary>
        /// Gets the geometries that belong to the entity.
        /// </summary>
        public IEnumerable<Geometry> Geometries
        {
            get
            {
                foreach (var geometry in geometries)
                {
                    yield return geometry;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Entity"/> with
        /// the specified values. The geometries are reset to empty, and
        /// will be updated when the entity is added to a
        /// <see cref="Model"/>.
        /// </summary>
        /// <param name="identifier">The identifier, must not be <see cref="Guid.Empty"/>.</param>
        /// <param name="entityType">The entity type.</param>
        /// <param name="entityGroup">The entity group, may be <c>null</c>.</param>
        public Entity(Guid identifier, EntityType entityType, EntityGroup entityGroup)
        {
            Identifier = identifier;
            EntityType = entityType;
            EntityGroup = entityGroup;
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
        /// instance. Two entities are equal if there identifier and
        /// entity type are equal. Entity group, parent nor child entities
        /// are *not* compared.
        /// </summary>
        /// <param name="other">The entity to compare with this instance.</param>
        /// <returns><c>true</c> if the entities are identical, <c>false</c> otherwise.</returns>
        public override bool Equals(object other)
        {
            if (false == (other is Entity))
            {
                return false;
            }
            return Equals((Entity)other);
        }

        /// <summary>
        /// Determines whether the specified instance is equal to this
        /// instance. Two entities are equal if there identifier and
        /// entity type are equal. Entity group, parent nor child entities
        /// are *not* compared.
        /// </summary>
        /// <param name="other">The entity to compare with this instance.</param>
        /// <returns><c>true</c> if the entities are identical, <c>false</c> otherwise.</returns>
        public bool Equals(Entity other)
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
                EntityType == other.EntityType;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current
        /// <see cref="Entity"/>. The exact value is not defined and
        /// should not be relied on, it may e.g. change in future versions.
        /// It is useful for debug, logging and similar purposes where
        /// a friendly name is useful.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current
        /// <see cref="Entity"/>.
        /// </returns>
        public override string ToString()
        {
            return "{0} {1}".FormatInvariant(EntityType, Identifier);
        }

        [Obsolete("This is part of the internal model API. Do not use!")]
        internal static void Index(Model model)
        {
            var indexLookup =
                (from geometry in model.Geometries
                 where geometry.Entity != null
                 select geometry).ToLookup(i => i.Entity);
            foreach (var entity in model.Entities)
            {
                if (indexLookup.Contains(entity))
                {
                    //// ToArray to select subset and store copy that
                    //// can't be mutated by client.
                    entity.geometries = indexLookup[entity].ToArray();
                }
                else
                {
                    entity.geometries = Empty;
                }
            }
        }

        private static readonly Geometry[] Empty = new Geometry[0];
    }
}
