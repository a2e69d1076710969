/*
 * Construction subtype that nests further constructions alongside numeric parameters;
 * Construction.Create returns it for the geometric construction types.
 */
using System.Collections.Generic;

namespace Brimeto.TFGateway.API
{
    public class CompoundConstruction : Construction
    {
        public List<Construction> Constructions
        {
            get; set;
        }

        public List<ConstructionParameter> Parameters
        {
            get; set;
        }
    }
}
