using System;
using System.Collections.Generic;
using System.Linq;
using static Fusion.Extensions;

namespace Fusion.Models
{
    /// <summary>
    /// An entity group is an object that has a one-to-many relationship
    /// with a <see cref="Entity"/> where the group can contain multiple
    /// entities, but each entity belongs to at most a single group. The
    /// group is optional.
    ///
    /// The entity group is mainly intended for use with the entity
    /// <see cref="EntityType.IfcSpace"/> and groups rooms on the same
    /// floor of the building. Other uses are however plausible in the
    /// future.
    ///
    /// The name is a holdover from an earlier term where it really was
    /// just a group, but the type of group - floors - was assumed at the
    /// the level.
    /// </summary>
    public sealed class EntityGroup : IEquatable<EntityGroup>
    {
        private Entity[] entities = Empty;

        /// <summary>
        /// Gets the identifier of the entity group. The identifier is a
        /// <see cref="Guid"/> and must be unique at least within the
        /// scope of a model.
        /// </summary>
        public Guid Identifier { get; private set; }

        /// <summary>
        /// Gets the entities that belong to the group.
        /// </summary>
        public IEnumerable<Entity> Entities
        {
            get
            {
                foreach (var entity in entities)
                {
                    yield return entity;
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityGroup"/> with the
        /// specified values. The entities are reset to empty, and will be
        /// updated when the group is added to a <see cref="Model"/>.
        /// </summary>
        /// <param name="identifier">The identifier, must not be <see cref="Guid.Empty"/>.</param>
        public EntityGroup(Guid identifier)
        {
            Identifier = identifier;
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
        /// instance. Two entity groups are equal if there identifier are
        /// equal. Entities are *not* taken into account.
        /// </summary>
        /// <param name="other">The entity to compare with this instance.</param>
        /// <returns><c>true</c> if the entities are identical, <c>false</c> otherwise.</returns>
        public override bool Equals(object other)
        {
            if (false == (other is EntityGroup))
            {
                return false;
            }
            return Equals((EntityGroup)other);
        }

        /// <summary>
        /// Determines whether the specified instance is equal to this
        /// instance. Two entity groups are equal if there identifier are
        /// equal. Entities are *not* taken into account.
        /// </summary>
        /// <param name="other">The entity to compare with this instance.</param>
        /// <returns><c>true</c> if the entities are identical, <c>false</c> otherwise.</returns>
        public bool Equals(EntityGroup other)
        {
            if (null == other)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            return Identifier == other.Identifier;
        }

        /// <summary>
        /// Returns a <see cref="string"/> that represents the current
        /// <see cref="EntityGroup"/>. The exact value is not defined and
        /// should not be relied on, it may e.g. change in future versions.
        /// It is useful for debug, logging and similar purposes where
        /// a friendly name is useful.
        /// </summary>
        /// <returns>A <see cref="string"/> that represents the current
        /// <see cref="EntityGroup"/>.
        /// </returns>
        public override string ToString()
        {
            return "EntityGroup {0}".FormatInvariant(Identifier);
        }

        [Obsolete("This is part of the internal model API. Do not use!")]
        internal static void Index(Model model)
        {
            var indexLookup =
                (from entity in model.Entities
                 where entity.EntityGroup != null
                 select entity).ToLookup(i => i.EntityGroup);
            foreach (var entityGroup in model.EntityGroups)
            {
                if (indexLookup.Contains(entityGroup))
                {
                    //// ToArray to select subset and store copy that
                    //// can't be mutated by client.
                    entityGroup.entities = indexLookup[entityGroup].ToArray();
                }
                else
                {
                    entityGroup.entities = Empty;
                }
            }
        }

        private static readonly Entity[] Empty = new Entity[0];
    }
}
