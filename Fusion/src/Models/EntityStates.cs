using System;
using System.Collections.Generic;
using System.Linq;

namespace Fusion.Models
{
    /// <summary>
    /// This class tracks state that can be applied to entities in the
    /// a <see cref="Model"/>. By default, there is no special state and
    /// the entity is rendered normally, but sometimes it's useful to
    /// "highlight" an entity by rendering with a different color, making
    /// it semi-transparent, or even just hidden. This class allows
    /// tracking the state of all entities in the model.
    ///
    /// Note that this is only kept as state separate from the actual
    /// <see cref="Entity"/>, because the model and entity are treated
    /// as immutable and sharable objects. In the context of an active
    /// scene being rendered, it's more convenient to keep state outside
    /// the entity.
    /// </summary>
    public sealed class EntityStates
    {
        private readonly Dictionary<Entity, EntityState> states =
            new Dictionary<Entity, EntityState>();

        private EntityState defaultState;

        /// <summary>
        /// Gets or sets the default state for all entities. By default,
        /// entities have no state and are rendered normally. By using
        /// a different value for the default state, it's possible to
        /// hide all entities that don't have a specific state assigned,
        /// for instance. The default state is <see cref="EntityState.Default"/>.
        /// </summary>
        /// <value>The default state for entities that do not have a specific state set.</value>
        public EntityState DefaultState
        {
            get
            {
                return defaultState;
            }
            set
            {
                if (defaultState != value)
                {
                    defaultState = value;
                    EntityStatesChanged.Raise(this);
                }
            }
        }

        /// <summary>
        /// Gets or sets the state for the entity. 
        /// </summary>
        /// <value>The state for the entity.</value>
        public EntityState this[Entity entity]
        {
            get { return states.GetValueOrDefault(entity, defaultState); }
            set
            {
                states[entity] = value;
                EntityStatesChanged.Raise(this);
            }
        }

        /// <summary>
        /// Removes all state information. All entities will have the
        /// default state after this. 
        /// </summary>
        public void Clear()
        {
            if (states.Count > 0)
            {
                states.Clear();
                EntityStatesChanged.Raise(this);
            }
        }

        /// <summary>
        /// Event that is raised whenever a state has changed, either for
        /// a single entity or the default for all entities.
        /// </summary>
        public event EventHandler EntityStatesChanged;
    }
}
