/*
 * Abstract base for constructions, holding id, type, validity flag and output positions, with
 * factories that pick the concrete subclass from a ConstructionType or its name.
 */
using System.Collections.Generic;

namespace Brimeto.TFGateway.API
{
    [Newtonsoft.Json.JsonConverter(typeof(ConstructionConverter))]
    public abstract class Construction
    {
        public string Id
        {
            set; get;
        }

        public ConstructionType ConstructionType
        {
            get; set;
        }

        public bool IsValid
        {
            set; get;
        }

        public List<Wgs84Position> OutputPositions
        {
            set; get;
        }

        /// <summary>
        /// Enum.Parse is case-sensitive and throws ArgumentException for an unknown name; a numeric
        /// string such as "999" parses to an undefined value, which then reaches the default branch
        /// below.
        /// </summary>
        public static Construction Create(string type)
        {
            return Create((ConstructionType)System.Enum.Parse(typeof(ConstructionType), type));
        }

        /// <summary>
        /// The subclasses do not fix their own type, so the factory copies the requested type onto
        /// the new instance: Gnss and Control share GNSSConstruction, and the eight geometric types
        /// share CompoundConstruction.
        /// </summary>
        public static Construction Create(ConstructionType type)
        {
            switch (type)
            {
                case ConstructionType.Gnss:
                case ConstructionType.Control:
                    return new GNSSConstruction
                    {
                        ConstructionType = type
                    };
                case ConstructionType.Point:
                case ConstructionType.Line:
                case ConstructionType.Arc:
                case ConstructionType.Offset:
                case ConstructionType.Plane:
                case ConstructionType.Sphere:
                case ConstructionType.Cylinder:
                case ConstructionType.Cone:
                    return new CompoundConstruction
                    {
                        ConstructionType = type
                    };
                // Any other value throws a plain System.Exception.
                default: throw new System.Exception("Unsupported construction type");
            }
        }
    }
}
