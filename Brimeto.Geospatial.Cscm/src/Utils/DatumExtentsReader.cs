/*
 * Looks up a geodetic datum's area of use in the GmlDictionary.xml file of a folder of XML files.
 * It returns the bounding latitudes and longitudes, the area name and identifier, and the name of
 * a matching polygon file if one exists. GetDatumExtents follows the datum's domainOfValidity link
 * to an ExtentDefinition and reads its bounding box with XPath. EPSGDictionary loads the
 * dictionary once and caches it in a static field, guarded by a semaphore, so all instances share
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Utils
{
    /// <summary>
    /// Provides methods to read datum extents from tgl xml files
    /// </summary>
    public class DatumExtentsReader
    {
        /// <summary>
        /// A single-slot semaphore, so only one thread at a time can load the shared dictionary.
        /// </summary>
        private static SemaphoreSlim epsgDictionaryMutex = new SemaphoreSlim(1);
        private readonly string tglFilesFolder;
        /// <summary>
        /// Shared by every instance, so once it is set, later instances never read the dictionary
        /// from their own folder.
        /// </summary>
        private static XDocument epsgDictionary;
        private readonly XmlNamespaceManager namespaceManager;

        /// <summary>
        /// Creates a DatumExtentsReader for a folder containing TGL xml files
        /// </summary>
        /// <param name="tglFilesFolder"></param>
        public DatumExtentsReader(string tglFilesFolder)
        {
            this.tglFilesFolder = tglFilesFolder;
            // Registers the epsg, gml, gmd and gco prefixes once per instance, and every XPath
            // query below that passes namespaceManager reuses them.
            this.namespaceManager = new XmlNamespaceManager(new NameTable());
            namespaceManager.AddNamespace("epsg", "urn:x-ogp:spec:schema-xsd:EPSG:1.0:dataset");
            namespaceManager.AddNamespace("gml", "http://www.opengis.net/gml/3.2");
            namespaceManager.AddNamespace("gmd", "http://www.isotc211.org/2005/gmd");
            namespaceManager.AddNamespace("gco", "http://www.isotc211.org/2005/gco");
        }

        /// <summary>
        /// Returns the bounding extents and area name for the specified datum
        /// </summary>
        /// <param name="localDatumEPSGCode"></param>
        /// <returns></returns>
        public Extents GetDatumExtents(string localDatumEPSGCode)
        {
            XNamespace xlink = "http://www.w3.org/1999/xlink";

            // Null when GmlDictionary.xml is absent from the folder, which gives a null result.
            XDocument doc = EPSGDictionary();

            // Validate GeodeticDatum first.
            if (doc == null)
            {
                return null;
            }

            // Grab domain of validitty for the GeodeticDatum
            string anchor = doc
                .XPathSelectElement(
                    "//gml:GeodeticDatum[gml:identifier='urn:ogc:def:datum:EPSG::" + localDatumEPSGCode + "']/gml:domainOfValidity",
                    doc.Root.CreateNavigator())
                ?.Attribute(xlink + "href")
                    ?.Value;

            // Was anchor found?
            if (string.IsNullOrEmpty(anchor))
            {
                // Reached when the datum code is not in the dictionary or its domainOfValidity has
                // no xlink href. The datum query above resolves its gml prefix from the namespaces
                // declared on the document root, not from namespaceManager.
                return null;
            }

            // Grab whatever the area name is for the anchor determined
            string anchoredPath =
                "//epsg:ExtentDefinition[gml:identifier='" + anchor + "']/epsg:extent/epsg:AreaOfUse/gmd:geographicElement/gmd:EX_GeographicBoundingBox";

            string areaNameXPath = "//epsg:ExtentDefinition[gml:identifier='" + anchor + "']/epsg:extent/epsg:AreaOfUse/gml:name";

            string EPSGIDXPath = "//epsg:ExtentDefinition[gml:identifier='" + anchor + "']/epsg:extent/epsg:AreaOfUse/gml:identifier";

            // From here on, a missing element or unparsable number raises an exception rather than
            // returning null.
            XElement GeographicElementElement =
                doc.XPathSelectElement(anchoredPath, namespaceManager);

            // Each bound query begins with //, so it is evaluated from the document root even
            // though it runs on GeographicElementElement. Invariant culture makes '.' the decimal
            // separator on every machine.
            double dMaxLat = double.Parse(
                GeographicElementElement.XPathSelectElement(anchoredPath + "/gmd:northBoundLatitude/gco:Decimal", namespaceManager).Value
                    , System.Globalization.CultureInfo.InvariantCulture);

            double dMaxLon = double.Parse(
                GeographicElementElement.XPathSelectElement(anchoredPath + "/gmd:eastBoundLongitude/gco:Decimal", namespaceManager).Value
                    , System.Globalization.CultureInfo.InvariantCulture);

            double dMinLon = double.Parse(
                GeographicElementElement.XPathSelectElement(anchoredPath + "/gmd:westBoundLongitude/gco:Decimal", namespaceManager).Value
                    , System.Globalization.CultureInfo.InvariantCulture);

            double dMinLat = double.Parse(
                GeographicElementElement.XPathSelectElement(anchoredPath + "/gmd:southBoundLatitude/gco:Decimal", namespaceManager).Value
                    , System.Globalization.CultureInfo.InvariantCulture);

            string sAreaName = doc.XPathSelectElement(areaNameXPath, namespaceManager).Value;

            // The area identifier has URN form, e.g. urn:ogc:def:area:EPSG::1234, which becomes
            // the file pattern EPSGPolygon_1234_*.xml below.
            string sourceID = doc.XPathSelectElement(EPSGIDXPath, namespaceManager).Value;

            // Need to lookup the original polygon file.
            string sourceFile = sourceID.Replace("urn:ogc:def:area:EPSG::", "EPSGPolygon_") + "_*.xml";
            // Searches the folder and all of its subfolders, and a missing folder throws.
            string[] sourceFiles = Directory.GetFiles(this.tglFilesFolder, sourceFile, SearchOption.AllDirectories);
            string latestOne = null;
            if (sourceFiles.Length != 0)
            {
                // Picks the full path that sorts last as a string, e.g. EPSGPolygon_1234_2.xml
                // over EPSGPolygon_1234_1.xml, and stays null when nothing matches.
                latestOne = sourceFiles.OrderBy(ff => ff).Last();
            }

            // Return the results for the original datum
            return new Extents()
            {
                MinLon = dMinLon,
                MaxLon = dMaxLon,
                MinLat = dMinLat,
                MaxLat = dMaxLat,
                AreaName = sAreaName,
                SourceID = sourceID,
                PolygonFileName = (latestOne == null) ? null : Path.GetFileName(latestOne)
            };

        }

        /// <summary>
        /// Double-checked lazy load: the unlocked check serves the cached copy, and the check
        /// inside the semaphore stops two threads from both loading it.
        /// </summary>
        private XDocument EPSGDictionary()
        {
            if (epsgDictionary != null)
            {
                return epsgDictionary;
            }
            string epsgDictionaryPath = Path.Combine(this.tglFilesFolder, "GmlDictionary.xml");
            // A missing file returns null without caching anything, so a later call tries again.
            if (!File.Exists(epsgDictionaryPath))
            {
                return null;
            }
            epsgDictionaryMutex.Wait();
            try
            {
                if (epsgDictionary == null)
                {
                    using (Stream epsgDictionaryStream = File.OpenRead(epsgDictionaryPath))
                    {
                        if (epsgDictionaryStream == null)
                        {
                            throw new Exception("Could not open 'GmlDictionary.xml' file.");
                        }
                        epsgDictionary = XDocument.Load(epsgDictionaryStream);
                    }
                }
            }
            finally
            {
                // Released in finally, so a failed XML load leaves the semaphore free and the
                // cache null for the next attempt.
                epsgDictionaryMutex.Release();
            }
            return epsgDictionary;
        }
    }
}
