/*
 * Reads the rings of the GML polygons in a text: the EPSGPolygon_*.xml files stored as area text,
 * and the polygon that TectonicPlateReader.ReadBoundingPolygon returns. Every gml:LinearRing, at
 * any depth, gives one SimplePolygon; its vertices come from a gml:posList or from gml:pos
 * elements, as latitude and longitude pairs (the axis order of EPSG::4326).
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Brimeto.Geospatial.Cscm.Utils
{
    internal class GMLPolygonReader
    {
        internal IList<SimplePolygon> Read(string gml)
        {
            var results = new List<SimplePolygon>();
            foreach (var ring in XDocument.Parse(gml).Descendants().Where(e => IsGml(e, "LinearRing")))
            {
                var posList = ring.Elements().FirstOrDefault(e => IsGml(e, "posList"));
                var text = posList != null ? posList.Value : string.Join(" ", ring.Elements().Where(e => IsGml(e, "pos")).Select(e => e.Value));
                var values = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                var coordinates = new List<LatLon>();
                for (int ii = 0; ii + 1 < values.Length; ii += 2)
                    coordinates.Add(new LatLon { Lat = values[ii], Lon = values[ii + 1] });
                results.Add(new SimplePolygon { Coordinates = coordinates });
            }
            return results;
        }

        /// <summary>
        /// True for an element of the given local name in a GML namespace (3.1 or 3.2).
        /// </summary>
        internal static bool IsGml(XElement element, string localName)
        {
            return element.Name.LocalName == localName && element.Name.NamespaceName.StartsWith("http://www.opengis.net/gml");
        }
    }
}
