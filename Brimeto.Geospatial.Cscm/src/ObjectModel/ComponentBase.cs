/*
 * Base of every coordinate system component: its identity, names, parent link and extents. A
 * component is stored as its JSON (Newtonsoft) in the ComponentJSON column of its row, whose Type
 * column holds the class name; CreateComponent reads one back and Clone copies one through the
 * same JSON.
 */
using Newtonsoft.Json;

namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Common members of the coordinate system components.
    /// </summary>
    public abstract class ComponentBase
    {
        /// <summary>
        /// The component type; its name is the class name.
        /// </summary>
        [JsonIgnore]
        public abstract ComponentType Type { get; }

        /// <summary>
        /// Unique ID of the component, prefixed with its authority, e.g. Brimeto:1034.
        /// </summary>
        public string ComponentID { get; set; }

        /// <summary>
        /// Component name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name shown to the user.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// ComponentID of the parent component, or null.
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// Area where the component applies, or null when unknown.
        /// </summary>
        public Extents Extents { get; set; }

        /// <summary>
        /// The component as JSON, as it is stored.
        /// </summary>
        [JsonIgnore]
        public string AsJson => JsonConvert.SerializeObject(this);

        /// <summary>
        /// Reads a component of type T from its stored JSON.
        /// </summary>
        public static T CreateComponent<T>(string json) where T : ComponentBase
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// A deep copy of the component's public members.
        /// </summary>
        public ComponentBase Clone()
        {
            return (ComponentBase)JsonConvert.DeserializeObject(AsJson, GetType());
        }
    }
}
