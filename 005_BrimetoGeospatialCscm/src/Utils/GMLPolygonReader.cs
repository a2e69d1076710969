/*
 * Placeholder until the areas-of-interest issue lands: it reads the rings of the GML polygons in a
 * text. Until then it throws rather than return made-up rings.
 */
using System;
using System.Collections.Generic;

namespace Brimeto.Geospatial.Cscm.Utils
{
    internal class GMLPolygonReader
    {
        internal IList<SimplePolygon> Read(string gml)
        {
            throw new NotImplementedException("GML polygon reading is not implemented yet.");
        }
    }
}
