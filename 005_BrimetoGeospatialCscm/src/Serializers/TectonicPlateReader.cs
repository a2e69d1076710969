/*
 * Placeholder until the tectonic plate issue lands: it reads a plate and its boundary polygon from
 * a plate GML file. Until then it throws rather than return a made-up plate.
 */
using System;
using System.IO;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal class TectonicPlateReader : IDisposable
    {
        internal TectonicPlate ReadTectonicPlate(Stream plateGmlStream)
        {
            throw new NotImplementedException("Tectonic plate reading is not implemented yet.");
        }

        internal string ReadBoundingPolygon(Stream plateGmlStream)
        {
            throw new NotImplementedException("Tectonic plate reading is not implemented yet.");
        }

        public void Dispose()
        {
        }
    }
}
