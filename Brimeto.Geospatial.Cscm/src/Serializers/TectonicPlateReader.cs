/*
 * Reads a tectonic plate GML file: the file's first gml:name names the plate and its area, its
 * first gml:identifier is the area's id, and its first gml:Polygon is the plate's boundary. Each
 * call reads the stream from its start, as the caller reads it twice.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.Utils;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal class TectonicPlateReader : IDisposable
    {
        internal TectonicPlate ReadTectonicPlate(Stream plateGmlStream)
        {
            var elements = Load(plateGmlStream).Descendants().ToList();
            var name = elements.First(e => GMLPolygonReader.IsGml(e, "name")).Value.Trim();
            var identifier = elements.First(e => GMLPolygonReader.IsGml(e, "identifier")).Value.Trim();
            return new TectonicPlate
            {
                Name = name,
                Extents = new Extents { AreaID = identifier, AreaName = name }
            };
        }

        /// <summary>
        /// The plate's polygon as GML text, with the namespace declarations it uses.
        /// </summary>
        internal string ReadBoundingPolygon(Stream plateGmlStream)
        {
            return Load(plateGmlStream).Descendants().First(e => GMLPolygonReader.IsGml(e, "Polygon")).ToString();
        }

        private static XDocument Load(Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
            return XDocument.Load(stream);
        }

        public void Dispose()
        {
        }
    }
}
