/*
 * Writes the time-dependent components back to TDTD XML, as the inverse of TdTdReader: the dynamic
 * datums as KinematicDatum, the displacement models as DisplacementModel and the time-dependent
 * transformations as KinematicTransformation, with their ids without the reader's 900000 offset.
 * A transformation that the import copied for each pair of datums is written once, from the copy
 * that keeps the original id; its realizations are those of its datums.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.StorageModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal class TdTdWriter
    {
        /// <summary>
        /// Declared on the root as xmlns:xi, so xi:include elements created in this namespace
        /// serialize with the xi prefix.
        /// </summary>
        const string XIncludeNamespace = "http://www.w3.org/2001/XInclude";
        /// <summary>
        /// Only OtherInfo items with these names are written back as elements; any other item is
        /// left out.
        /// </summary>
        static readonly string[] OtherInfoNames = { "Realization", "ReleaseDate", "Default" };

        /// <summary>
        /// Sections are written in the order datums, models, transformations. Any exception, such
        /// as a model ID with no match or a non-numeric base ID, makes the method return null
        /// instead of a partial document.
        /// </summary>
        internal XmlDocument WriteXmlDatabase(IComponentService componentService)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
                XmlElement root = doc.CreateElement("TimeDependentDatabase");
                doc.AppendChild(root);
                root.SetAttribute("xmlns:xi", XIncludeNamespace);

                // Listed once and reused, both to turn datum model IDs into names and to write the
                // models section.
                var models = componentService.ListComponents<DisplacementModel>().ToList();
                var datums = componentService.ListComponents<Datum>().Where(d => d.IsDynamic).ToList();
                XmlElement parent = AddElement("KinematicDatums", null, root);
                foreach (var datum in datums)
                {
                    XmlElement x = AddElement("KinematicDatum", null, parent);
                    AddElement("Name", datum.Name, x);
                    AddElement("SystemID", TdTdID(datum.ComponentID), x);
                    // If the ellipsoid is not found, the Name is null, which gives an empty
                    // Ellipsoid element.
                    AddElement("Ellipsoid", componentService.GetComponent<Ellipsoid>(datum.EllipsoidID)?.Name, x);
                    if (datum.ReferenceEpoch != null)
                        AddElement("ReferenceEpoch", ToText(datum.ReferenceEpoch.Value), x);
                    foreach (var info in ReadOtherInfo(datum.OtherInfo))
                        AddElement(info.Key, info.Value, x);
                    // Each ID is turned into its model's Name because the reader stores names;
                    // First throws if an ID has no model, which makes the method return null.
                    if (datum.DisplacementModelIDs?.Any() ?? false)
                    {
                        XmlElement dms = AddElement("DisplacementModels", null, x);
                        foreach (var id in datum.DisplacementModelIDs)
                            AddElement("DisplacementModel", models.First(m => m.ComponentID == id).Name, dms);
                    }
                    if (datum.Extents != null)
                    {
                        XmlElement area = AddElement("Area", null, x);
                        AddElement("WestBoundLongitude", ToText(datum.Extents.MinLon), area);
                        AddElement("EastBoundLongitude", ToText(datum.Extents.MaxLon), area);
                        AddElement("SouthBoundLatitude", ToText(datum.Extents.MinLat), area);
                        AddElement("NorthBoundLatitude", ToText(datum.Extents.MaxLat), area);
                        const string epsgArea = "urn:ogc:def:area:EPSG::";
                        // For example, SourceID "urn:ogc:def:area:EPSG::1234" gives href
                        // "1234_polygon.xml", which the reader turns back into the same SourceID.
                        if (datum.Extents.SourceID?.StartsWith(epsgArea) ?? false)
                        {
                            // The reader keeps only the code before the first '_' of the link.
                            XmlElement include = doc.CreateElement("xi", "include", XIncludeNamespace);
                            include.SetAttribute("href", datum.Extents.SourceID.Substring(epsgArea.Length) + "_polygon.xml");
                            area.AppendChild(include);
                        }
                    }
                    // The authority-to-element mapping mirrors the reader: EPSG aliases go to
                    // DatumEPSG and Brimeto aliases go to DatumISO; aliases under any other
                    // authority are not written.
                    var aliases = componentService.ListAliases<Datum>(null, ComponentType.Datum.ToString(), datum.ComponentID);
                    foreach (ComponentAlias ca in aliases.Where(a => a.AliasAuthority == Authority.EPSG.ToString()))
                        AddElement("DatumEPSG", ca.AliasCode, x);
                    foreach (ComponentAlias ca in aliases.Where(a => a.AliasAuthority == Authority.Brimeto.ToString()))
                        AddElement("DatumISO", ca.AliasCode, x);
                }

                parent = AddElement("DisplacementModels", null, root);
                foreach (var model in models)
                {
                    XmlElement x = AddElement("DisplacementModel", null, parent);
                    AddElement("Name", model.Name, x);
                    AddElement("SystemID", TdTdID(model.ComponentID), x);
                    // Written as the enum member name, which Enum.Parse in the reader accepts.
                    AddElement("Type", model.DisplacementType.ToString(), x);
                    AddElement("File", model.FileName, x);
                    if (model.MinEpoch != null)
                        AddElement("MinEpoch", ToText(model.MinEpoch.Value), x);
                    if (model.MaxEpoch != null)
                        AddElement("MaxEpoch", ToText(model.MaxEpoch.Value), x);
                    if (model.Extents != null)
                    {
                        // Model bounds use DMS text, unlike the decimal degrees used for datum
                        // areas, matching what the reader parses for each.
                        AddElement("MinimumLongitude", ToDMS(model.Extents.MinLon), x);
                        AddElement("MaximumLongitude", ToDMS(model.Extents.MaxLon), x);
                        AddElement("MinimumLatitude", ToDMS(model.Extents.MinLat), x);
                        AddElement("MaximumLatitude", ToDMS(model.Extents.MaxLat), x);
                    }
                }

                parent = AddElement("KinematicTransformations", null, root);
                // Copies share a ParentID, so each group stands for one source transformation.
                // Take copies A and B with ParentID P: no member has ID P, so A, the first, is
                // written. A transformation without a ParentID forms a group of its own.
                var transformations = componentService.ListComponents<DatumTransformation>()
                    .Where(dt => dt.TransformationType == TransformationType.TimeDependent)
                    .GroupBy(dt => dt.ParentID ?? dt.ComponentID)
                    .Select(g => g.FirstOrDefault(dt => dt.ComponentID == g.Key) ?? g.First());
                foreach (var dt in transformations)
                {
                    XmlElement x = AddElement("KinematicTransformation", null, parent);
                    AddElement("Name", dt.Name, x);
                    // Uses the ParentID when present, so every copy reports the source
                    // transformation's SystemID.
                    AddElement("SystemID", TdTdID(dt.ParentID ?? dt.ComponentID), x);
                    // Null when the datum is missing or has no Realization item, which leaves the
                    // element empty.
                    AddElement("SourceRealization", Realization(componentService, dt.FromDatumID), x);
                    AddElement("TargetRealization", Realization(componentService, dt.ToDatumID), x);
                    if (dt.DataSource != null)
                        AddElement("DataSource", dt.DataSource, x);
                    if (dt.TransformationAccuracy != null)
                        AddElement("Accuracy", ToText(dt.TransformationAccuracy.Value), x);
                    // Reverses the reader's default branch. A key that is not a valid XML name
                    // makes CreateElement throw, and the method then returns null.
                    foreach (var p in dt.Parameters)
                        AddElement(p.Key, p.Value, x);
                }

                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The TDTD SystemID of a component read by TdTdReader, e.g. 5 for Brimeto:900005.
        /// </summary>
        private static string TdTdID(string componentID)
        {
            return (int.Parse(Component.BaseID(componentID)) - 900000).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The Realization, ReleaseDate and Default values that the reader keeps in OtherInfo as
        /// "Name: value" items joined by ", ".
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> ReadOtherInfo(string otherInfo)
        {
            // Each item is split at its first ": ". Items with no ": ", with nothing before it, or
            // with a name outside OtherInfoNames are skipped. A null or empty input yields
            // nothing.
            foreach (var item in (otherInfo ?? string.Empty).Split(new[] { ", " }, StringSplitOptions.RemoveEmptyEntries))
            {
                var ii = item.IndexOf(": ", StringComparison.Ordinal);
                if (ii > 0 && OtherInfoNames.Contains(item.Substring(0, ii)))
                    yield return new KeyValuePair<string, string>(item.Substring(0, ii), item.Substring(ii + 2));
            }
        }

        private static string Realization(IComponentService componentService, string datumID)
        {
            var datum = componentService.GetComponent<Datum>(datumID);
            // A default KeyValuePair has a null Value, so a missing Realization returns null.
            return ReadOtherInfo(datum?.OtherInfo).FirstOrDefault(kv => kv.Key == "Realization").Value;
        }

        private static XmlElement AddElement(string name, string value, XmlElement parent)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            // A null or empty value still produces an empty element, so callers that want the
            // element left out check before calling.
            if (!string.IsNullOrEmpty(value))
                element.InnerText = value;
            parent.AppendChild(element);
            return element;
        }

        private static string ToText(double value)
        {
            // The "R" round-trip format lets the reader's double.Parse recover the same value.
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Degrees as "d mm ss.ss", which SerializerUtilities.ConvertDMS reads.
        /// </summary>
        private static string ToDMS(double angle)
        {
            // The sign is taken off first so each part is non-negative; the "-" prefix also keeps
            // a value such as -0.5 negative, giving "-0 30 00", where the integer degrees alone
            // would be 0.
            bool isNegative = angle < 0;
            if (isNegative) angle *= -1;

            int degrees = (int)angle;
            angle = (angle - degrees) * 60;
            int minutes = (int)angle;
            // Seconds are rounded to two places, which can reach 60. For 10.999999, minutes are 59
            // and seconds 59.9964 round to 60, so both carries below give "11 00 00".
            double rseconds = Math.Round((angle - minutes) * 60d, 2);
            if (rseconds == 60)
            {
                minutes += 1;
                rseconds = 0;
            }
            if (minutes == 60)
            {
                degrees += 1;
                minutes = 0;
            }

            // For 12.5 the output is "12 30 00": minutes and seconds are zero-padded and seconds
            // show up to two decimals.
            return (isNegative ? "-" : "") + string.Format(CultureInfo.InvariantCulture, "{0:#0} {1:00} {2:00.##}", degrees, minutes, rseconds);
        }
    }
}
