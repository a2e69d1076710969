/*
 * Parses a TDTD XML database into datums, displacement models, datum transformations and datum
 * aliases, which the caller reads from the internal lists after ReadDatabase returns. ReadDatabase
 * walks the stream and hands each KinematicDatum, top-level DisplacementModel and
 * KinematicTransformation element to a Process method. Each of those methods steps past the start
 * tag, loops over child elements until it reaches its own end tag, and leaves the reader there so
 * the outer loop resumes after the record. Any exception ends reading, sets ErrorMessage and makes
 * ReadDatabase return false, with the lists keeping whatever was parsed before the failure.
 * Dispose clears and nulls every collection, so results must be taken out first.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Globalization;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.StorageModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal class TdTdReader : IDisposable
    {
        /// <summary>
        /// Maps each parsed datum's Name to its ComponentID; Dictionary.Add throws on a repeated
        /// name, which makes ReadDatabase fail.
        /// </summary>
        Dictionary<string, string> _datums = new Dictionary<string, string>();
        /// <summary>
        /// Keyed by the text of a datum's Ellipsoid element and giving the ellipsoid ID; it is the
        /// caller's own instance, not a copy.
        /// </summary>
        private Dictionary<string, string> _ellipsoids;
        /// <summary>
        /// Result lists filled in document order while reading; they become null after Dispose.
        /// </summary>
        internal List<Datum> Datums = new List<Datum>();
        internal List<DisplacementModel> DisplacementModels = new List<DisplacementModel>();
        internal List<DatumTransformation> DatumTransformations = new List<DatumTransformation>();
        internal List<ComponentAlias> Aliases = new List<ComponentAlias>();
        /// <summary>
        /// Set only when ReadDatabase catches an exception; it stays unset after a successful read.
        /// </summary>
        internal string ErrorMessage;

        /// <summary>
        /// Only start elements named KinematicDatum, DisplacementModel or KinematicTransformation
        /// are acted on; everything else is read past. DisplacementModel names nested inside a
        /// datum never reach this switch, because ProcessKinematicDatum consumes them first.
        /// Returns true only if the whole stream was read without an exception.
        /// </summary>
        internal bool ReadDatabase(Stream tdtdXmlStream, Dictionary<string, string> ellipsoids)
        {
            _ellipsoids = ellipsoids;
            try
            {
                // With no resolver, external resources are not fetched, and xi:include is read as
                // an ordinary element named "xi:include".
                using (XmlTextReader reader = new XmlTextReader(tdtdXmlStream) { XmlResolver = null })
                {
                    while (reader.Read())
                    {
                        if (reader.IsStartElement())
                        {
                            switch (reader.Name)
                            {
                                case "KinematicDatum":
                                    ProcessKinematicDatum(reader);
                                    break;
                                case "DisplacementModel":
                                    ProcessDisplacementModel(reader);
                                    break;
                                case "KinematicTransformation":
                                    ProcessKinematicTransformation(reader);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                this.ErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The loop runs on start elements and on any node not named KinematicDatum, so it stops at
        /// the closing KinematicDatum tag.
        /// </summary>
        private void ProcessKinematicDatum(XmlTextReader reader)
        {
            reader.Read();
            var datum = new Datum { IsDynamic = true };
            while (reader.IsStartElement() || reader.Name != "KinematicDatum")
            {
                if (reader.IsStartElement())
                {
                    string readString = null;
                    // DisplacementModels and Area hold child elements, so ReadString is not called
                    // on them; this leaves the reader on their start tags for the nested handlers
                    // to walk.
                    if (reader.Name != "DisplacementModels" && reader.Name != "Area")
                    {
                        readString = reader.ReadString();
                    }
                    switch (reader.Name)
                    {
                        case "Name":
                            datum.Name = datum.DisplayName = readString;
                            break;
                        case "SystemID":
                            datum.ComponentID = CreateTdTdComponentID(readString);
                            break;
                        case "Ellipsoid":
                            // An Ellipsoid text missing from the map throws KeyNotFoundException,
                            // which fails the whole read.
                            datum.EllipsoidID = _ellipsoids[readString];
                            break;
                        case "ReferenceEpoch":
                            // An empty ReferenceEpoch leaves the epoch unset rather than failing
                            // to parse.
                            if (!string.IsNullOrEmpty(readString))
                            {
                                datum.ReferenceEpoch = double.Parse(readString, CultureInfo.InvariantCulture);
                            }
                            break;
                        // All three values are appended to OtherInfo as "Name: value" items joined
                        // by ", ". For example, Realization R1 followed by Default true gives
                        // "Realization: R1, Default: true". Realization is also kept on its own
                        // field.
                        case "Realization":
                        case "ReleaseDate":
                        case "Default":
                            if (reader.Name == "Realization")
                            {
                                datum.realization = readString;
                            }
                            var val = $"{reader.Name}: {readString}";
                            if (string.IsNullOrEmpty(datum.OtherInfo))
                            {
                                datum.OtherInfo = val;
                            }
                            else
                            {
                                datum.OtherInfo += ", " + val;
                            }
                            break;
                        case "DisplacementModels":
                            datum.displacementModelNames = ProcessDisplacementModels(reader);
                            break;
                        case "Area":
                            ProcessArea(reader, datum);
                            break;
                        case "DatumEPSG":
                        case "DatumISO":
                            // An alias is created only if SystemID came earlier in the same datum;
                            // otherwise the EPSG or ISO code is dropped.
                            if (!string.IsNullOrEmpty(datum.ComponentID))
                            {
                                // DatumEPSG codes go under the EPSG authority and DatumISO codes
                                // under Brimeto.
                                var authority = reader.Name == "DatumEPSG" ? Authority.EPSG : Authority.Brimeto;
                                var ca = new ComponentAlias
                                {
                                    ComponentID = datum.ComponentID,
                                    ComponentType = ComponentType.Datum.ToString(),
                                    AliasAuthority = authority.ToString(),
                                    AliasType = ComponentType.Datum.ToString(),
                                    AliasID = Component.CreateID(authority, readString)
                                };
                                Aliases.Add(ca);
                            }
                            break;
                    }
                }
                reader.Read();
            }
            Datums.Add(datum);
            // A repeated datum name throws here, after the datum has already been added to Datums.
            _datums.Add(datum.Name, datum.ComponentID);
        }

        /// <summary>
        /// Collects the trimmed text of each DisplacementModel child until the closing
        /// DisplacementModels tag. Blank entries and children with other names are skipped, so the
        /// result may be empty but is never null.
        /// </summary>
        private List<string> ProcessDisplacementModels(XmlTextReader reader)
        {
            reader.Read();
            var displacementModelNames = new List<string>();
            while (reader.IsStartElement() || reader.Name != "DisplacementModels")
            {
                if (reader.IsStartElement())
                {
                    var names = reader.ReadString();
                    if (reader.Name == "DisplacementModel" && !string.IsNullOrEmpty(names.Trim()))
                    {
                        displacementModelNames.Add(names.Trim());
                    }
                }
                reader.Read();
            }
            return displacementModelNames;
        }

        /// <summary>
        /// Bounds are plain decimal degrees. Extents are set only when all four bounds were found;
        /// otherwise the datum keeps the Extents it already had.
        /// </summary>
        private void ProcessArea(XmlTextReader reader, Datum datum)
        {
            reader.Read();
            double? westBoundLongitude = null, eastBoundLongitude = null, southBoundLatitude = null, northBoundLatitude = null;
            string polyFilename = string.Empty, source = string.Empty;

            while (reader.IsStartElement() || reader.Name != "Area")
            {
                if (reader.IsStartElement())
                {
                    var readString = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "WestBoundLongitude":
                            westBoundLongitude = double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        case "EastBoundLongitude":
                            eastBoundLongitude = double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        case "SouthBoundLatitude":
                            southBoundLatitude = double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        case "NorthBoundLatitude":
                            northBoundLatitude = double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        case "xi:include":
                            var href = reader.GetAttribute("href");
                            if (!string.IsNullOrEmpty(href))
                            {
                                // The EPSG code is the href text before the first '_'. For
                                // example, "1234_polygon.xml" gives source
                                // "urn:ogc:def:area:EPSG::1234" and file pattern
                                // "EPSGPolygon_1234_*.xml". An href with no '_' makes Substring
                                // throw, which fails the read.
                                var epsg = href.Substring(0, href.IndexOf('_'));
                                source = "urn:ogc:def:area:EPSG::" + epsg;
                                polyFilename = "EPSGPolygon_" + epsg + "_*.xml";
                            }
                            break;

                    }
                }
                reader.Read();
            }
            if (westBoundLongitude != null && eastBoundLongitude != null && northBoundLatitude != null &&
                southBoundLatitude != null)
            {
                var extents = new Extents
                {
                    MinLon = westBoundLongitude.Value,
                    MaxLon = eastBoundLongitude.Value,
                    MinLat = southBoundLatitude.Value,
                    MaxLat = northBoundLatitude.Value,
                    PolygonFileName = polyFilename,
                    SourceID = source
                };
                datum.Extents = extents;
            }
        }

        /// <summary>
        /// Adds one model per top-level DisplacementModel element, even if it has no Name or
        /// SystemID.
        /// </summary>
        private void ProcessDisplacementModel(XmlTextReader reader)
        {
            reader.Read();
            var displacementModel = new DisplacementModel();
            double? minimumLongitude = null, maximumLongitude = null, minimumLatitude = null, maximumLatitude = null;
            while (reader.IsStartElement() || reader.Name != "DisplacementModel")
            {
                if (reader.IsStartElement())
                {
                    var readString = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "Name":
                            displacementModel.Name = displacementModel.DisplayName = readString;
                            break;
                        case "SystemID":
                            displacementModel.ComponentID = CreateTdTdComponentID(readString);
                            break;
                        case "Type":
                            // Enum.Parse is case-sensitive here; text that is not a
                            // DisplacementType name or number throws and fails the read.
                            displacementModel.DisplacementType =
                                (DisplacementType)Enum.Parse(typeof(DisplacementType), readString);
                            break;
                        case "File":
                            displacementModel.FileName = readString;
                            break;
                        case "MinEpoch":
                            // Either epoch may be absent or empty, which leaves it null.
                            displacementModel.MinEpoch = string.IsNullOrEmpty(readString)
                                ? (double?)null
                                : double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        case "MaxEpoch":
                            displacementModel.MaxEpoch = string.IsNullOrEmpty(readString)
                                ? (double?)null
                                : double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        case "MinimumLongitude":
                            // Unlike datum areas, model bounds are degree-minute-second text and
                            // are converted by ConvertDMS.
                            minimumLongitude = SerializerUtilities.ConvertDMS(readString);
                            break;
                        case "MaximumLongitude":
                            maximumLongitude = SerializerUtilities.ConvertDMS(readString);
                            break;
                        case "MinimumLatitude":
                            minimumLatitude = SerializerUtilities.ConvertDMS(readString);
                            break;
                        case "MaximumLatitude":
                            maximumLatitude = SerializerUtilities.ConvertDMS(readString);
                            break;
                    }
                }
                reader.Read();
            }
            // Extents are attached only when all four bounds were present.
            if (minimumLongitude != null && maximumLongitude != null && minimumLatitude != null && maximumLatitude != null)
            {
                var extents = new Extents
                {
                    MinLon = minimumLongitude.Value,
                    MaxLon = maximumLongitude.Value,
                    MinLat = minimumLatitude.Value,
                    MaxLat = maximumLatitude.Value
                };
                displacementModel.Extents = extents;
            }
            DisplacementModels.Add(displacementModel);
        }

        private void ProcessKinematicTransformation(XmlTextReader reader)
        {
            reader.Read();
            // Every transformation read here is marked TimeDependent, which is the filter
            // TdTdWriter uses to find them again.
            var datumTransformation = new DatumTransformation { TransformationType = TransformationType.TimeDependent };
            while (reader.IsStartElement() || reader.Name != "KinematicTransformation")
            {
                if (reader.IsStartElement())
                {
                    var readString = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "Name":
                            datumTransformation.Name = datumTransformation.DisplayName = readString;
                            break;
                        case "SystemID":
                            datumTransformation.ComponentID = CreateTdTdComponentID(readString);
                            break;
                        case "SourceRealization":
                            datumTransformation.sourceRealization = readString;
                            break;
                        case "TargetRealization":
                            datumTransformation.targetRealization = readString;
                            break;
                        case "DataSource":
                            datumTransformation.DataSource = readString;
                            break;
                        case "Accuracy":
                            // Unlike the epochs, Accuracy has no empty check, so an empty element
                            // throws.
                            datumTransformation.TransformationAccuracy = double.Parse(readString, CultureInfo.InvariantCulture);
                            break;
                        // Any child not matched above is kept as a parameter named after its
                        // element, as long as it has non-empty text.
                        default:
                            if (!string.IsNullOrEmpty(readString))
                            {
                                datumTransformation.Parameters.Add(reader.Name, readString);
                            }
                            break;
                    }
                }
                reader.Read();
            }
            DatumTransformations.Add(datumTransformation);
        }

        /// <summary>
        /// Adds 900000 to the numeric SystemID, so "5" becomes base ID 900005 under the Brimeto
        /// authority. Non-numeric text makes int.Parse throw.
        /// </summary>
        private string CreateTdTdComponentID(string tdtdID)
        {
            var sysID = int.Parse(tdtdID);
            return Component.CreateID(Authority.Brimeto, (900000 + sysID).ToString());
        }

        /// <summary>
        /// Nulls the public lists as well as clearing them, so any later access to them fails.
        /// Because _ellipsoids is the caller's dictionary, clearing it also empties the caller's
        /// map.
        /// </summary>
        public void Dispose()
        {
            _ellipsoids?.Clear();
            _datums?.Clear();
            Datums?.Clear();
            DisplacementModels?.Clear();
            DatumTransformations?.Clear();
            Aliases?.Clear();

            _ellipsoids = null;
            _datums = null;
            Datums = null;
            DisplacementModels = null;
            DatumTransformations = null;
            Aliases = null;
        }
    }
}
