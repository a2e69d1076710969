/*
 * Reads a coordinate-system database from an XML stream in one forward pass and fills in-memory
 * lists of ellipsoids, geoids, datums, datum transformations, zone groups, zones and EPSG aliases.
 * ReadCSDDatabase walks the document and tracks which container section it is in. It hands each
 * matching child element to a Process method, which reads up to that element's end tag and appends
 * one object. Later sections resolve names against earlier ones, so ellipsoids must come before
 * datums, and datums and geoids before zone groups. Any exception becomes a false return with
 * ErrorMessage set, and Dispose empties and drops all collected data.
 */
using System;
using System.Globalization;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.StorageModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    /// <summary>
    /// Collects results in its fields rather than returning them, so a caller runs ReadCSDDatabase
    /// once and then reads Datums, Zones, Aliases and the other lists before calling Dispose.
    /// </summary>
    internal class CsdXmlReader : IDisposable
    {
        /// <summary>
        /// Marker written into FromDatumID or ToDatumID for the WGS 1984 end of each transformation
        /// while datums are read; it is replaced by the real WGS 1984 datum ID when the ZoneGroups
        /// section starts.
        /// </summary>
        const string WGS84ID = "BRIMETO:XXX";
        /// <summary>
        /// Datums already read, keyed by Name, so a later Datum element with the same name adds a
        /// transformation to the existing datum instead of creating a second datum.
        /// </summary>
        Dictionary<string, Datum> datumDict = new Dictionary<string, Datum>();
        /// <summary>
        /// Ellipsoid Name to ComponentID, built when the Datums section opens so each datum's
        /// Ellipsoid element can be resolved by name.
        /// </summary>
        Dictionary<string, string> _ellipsoidName2IDDict;
        /// <summary>
        /// Maps each transformation's ID to the ID of the datum it belongs to; for a repeated datum
        /// name the new SystemID maps to the first datum's ID.
        /// </summary>
        Dictionary<string, string> _datumIDMapping;

        /// <summary>
        /// Holds the message of the exception that made ReadCSDDatabase return false.
        /// </summary>
        internal string ErrorMessage;

        internal VersionInfo DBInfo = new VersionInfo();
        internal List<ComponentAlias> Aliases = new List<ComponentAlias>();
        internal List<Ellipsoid> Ellipsoids = new List<Ellipsoid>();
        internal List<Geoid> Geoids = new List<Geoid>();
        internal List<Datum> Datums = new List<Datum>();
        internal List<DatumTransformation> DatumTransformations = new List<DatumTransformation>();
        internal List<ZoneGroup> ZoneGroups = new List<ZoneGroup>();
        internal List<Zone> Zones = new List<Zone>();
        /// <summary>
        /// Per ProjectionType name, the distinct parameter element names seen across all zones of
        /// that type; after reading it is only written to the trace output.
        /// </summary>
        internal Dictionary<string, List<string>> _projectionParamDict = new Dictionary<string, List<string>>();

        /// <summary>
        /// Which container element was last opened; child elements are only handled when they
        /// appear under the matching container.
        /// </summary>
        private enum Sections
        {
            Unknown,
            Ellipsoids,
            Datums,
            Geoids,
            ZoneGroups,
            ZoneGrids
        };

        /// <summary>
        /// Returns true when the whole stream was read and false when any exception was thrown,
        /// such as a bad number, unknown enum text, unknown unit or unresolved reference. On false,
        /// the lists keep whatever was added before the failure.
        /// </summary>
        internal bool ReadCSDDatabase(Stream csdXmlStream)
        {
            try
            {
                _datumIDMapping = new Dictionary<string, string>();
                Sections section = Sections.Unknown;
                using (XmlTextReader reader = new XmlTextReader(csdXmlStream))
                {
                    // A null resolver keeps the reader from fetching external DTDs or entities
                    // named by the document.
                    reader.XmlResolver = null;
                    while (reader.Read())
                    {
                        // Only start tags matter here. Each Process method consumes its element's
                        // children and returns with the reader on the element's own end tag, so
                        // the nested children of a Datum or Zone never reach this switch.
                        if (!reader.IsStartElement())
                            continue;

                        switch (reader.Name)
                        {
                            case "BrimetoCoordinateSystemDatabase":
                                DBInfo.Version = reader.GetAttribute("version");
                                // A missing databaseVersion attribute makes int.Parse throw, which
                                // ends the read with false.
                                DBInfo.DatabaseVersion = int.Parse(reader.GetAttribute("databaseVersion"));
                                DBInfo.Comment = "From XML database";
                                break;
                            case "Ellipsoids":
                                section = Sections.Ellipsoids;
                                break;
                            case "Geoids":
                                section = Sections.Geoids;
                                break;
                            case "Datums":
                                // ToDictionary throws on two ellipsoids with the same name, and
                                // any ellipsoid that appears after this point is not in the map.
                                _ellipsoidName2IDDict = Ellipsoids.ToDictionary(e => e.Name, e => e.ComponentID);
                                section = Sections.Datums;
                                break;
                            case "ZoneGroups":
                                // First throws when no datum is named WGS 1984, ending the read
                                // with false. Rewriting the markers before zone groups lets zones
                                // find transformations by the real datum ID.
                                string WGS84 = Datums.First(d => d.Name == "WGS 1984").ComponentID;
                                foreach (DatumTransformation dt in DatumTransformations)
                                {
                                    if (dt.FromDatumID == WGS84ID)
                                        dt.FromDatumID = WGS84;
                                    if (dt.ToDatumID == WGS84ID)
                                        dt.ToDatumID = WGS84;
                                }
                                section = Sections.ZoneGroups;
                                break;
                            case "Ellipsoid":
                                // section is not reset when a container closes, so this check only
                                // looks at the most recently opened container.
                                if (section == Sections.Ellipsoids)
                                    ProcessEllipsoid(reader);
                                break;
                            case "Geoid":
                                if (section == Sections.Geoids)
                                    ProcessGeoid(reader);
                                break;
                            case "Datum":
                                if (section == Sections.Datums)
                                    ProcessDatum(reader);
                                break;
                            case "ZoneGroup":
                                if (section == Sections.ZoneGroups)
                                    ProcessZoneGroup(reader);
                                break;
                        }
                    }
                }
                // Writes one line per projection type listing its parameter names, in the form "T:
                // a, b", for diagnostics only.
                foreach (string key in _projectionParamDict.Keys)
                {
                    Trace.WriteLine(string.Format("{0}: {1}", key, String.Join(", ", _projectionParamDict[key].ToArray())));
                }
                return true;
            }
            catch (Exception e) 
            { 
                ErrorMessage = e.Message;
                return false;
            }
        }

        void ProcessEllipsoid(XmlTextReader reader)
        {
            // Steps off the Ellipsoid start tag onto its contents. The loop then ends on the first
            // end tag named Ellipsoid, which is this element's own closing tag.
            reader.Read();
            Ellipsoid e = new Ellipsoid();
            while (reader.IsStartElement() || reader.Name != "Ellipsoid")
            {
                if (reader.IsStartElement())
                {
                    // ReadString leaves the reader on the child's end tag, which carries the same
                    // name, so the switch below still sees the child's name.
                    string value = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "Name": e.Name = e.DisplayName = value; break;
                        case "SystemID": e.ComponentID = Component.CreateID(Authority.Brimeto, value); break;
                        // Invariant culture means a value like 6378137.0 parses the same whatever
                        // the machine's locale.
                        case "SemiMajorAxis": e.SemiMajorAxis = decimal.Parse(value, CultureInfo.InvariantCulture.NumberFormat); break;
                        case "SemiMinorAxis": e.SemiMinorAxis = decimal.Parse(value, CultureInfo.InvariantCulture.NumberFormat); break;
                        case "EllipsoidEPSG":
                            // The alias is only made when SystemID came before EllipsoidEPSG;
                            // otherwise the EPSG code is dropped.
                            if (!string.IsNullOrEmpty(e.ComponentID))
                            {
                                ComponentAlias alias = new ComponentAlias()
                                {
                                    ComponentID = e.ComponentID,
                                    ComponentType = ComponentType.Ellipsoid.ToString(),
                                    AliasAuthority = Authority.EPSG.ToString(),
                                    AliasType = ComponentType.Ellipsoid.ToString(),
                                    AliasID = Component.CreateID(Authority.EPSG, value)
                                };
                                Aliases.Add(alias);
                            }
                            break;
                    }
                }
                reader.Read();
            }
            Ellipsoids.Add(e);
        }

        void ProcessGeoid(XmlTextReader reader)
        {
            reader.Read();
            Geoid g = new Geoid();
            while (reader.IsStartElement() || reader.Name != "Geoid")
            {
                if (reader.IsStartElement())
                {
                    string value = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "Name": g.Name = g.DisplayName = value; break;
                        case "SystemID": g.ComponentID = Component.CreateID(Authority.Brimeto, value); break;
                        case "GridFileName": g.GridFileName = value; break;
                        case "VertDatumEPSG":
                        case "VertCSEPSG":
                            // Same order rule as for ellipsoids: the alias needs SystemID first.
                            // Each of the two elements adds its own alias, typed as vertical datum
                            // or vertical CS by the element name.
                            if (!string.IsNullOrEmpty(g.ComponentID))
                            {
                                ComponentAlias alias = new ComponentAlias()
                                {
                                    ComponentID = g.ComponentID,
                                    ComponentType = ComponentType.Geoid.ToString(),
                                    AliasAuthority = Authority.EPSG.ToString(),
                                    AliasType = reader.Name == "VertDatumEPSG" ? ComponentType.VerticalDatum.ToString() : ComponentType.VerticalCS.ToString(),
                                    AliasID = Component.CreateID(Authority.EPSG, value)
                                };
                                Aliases.Add(alias);
                            }
                            break;
                    }
                }
                reader.Read();
            }
            Geoids.Add(g);
        }

        /// <summary>
        /// Each Datum element yields one DatumTransformation, while the Datum object is shared by
        /// all elements with the same Name. Example: Datum "X" with SystemID 10 creates datum 10
        /// and transformation 10; a later "X" with SystemID 11 adds transformation 11 pointing at
        /// datum 10 and maps 11 to 10.
        /// </summary>
        void ProcessDatum(XmlTextReader reader)
        {
            reader.Read();
            Datum d = new Datum();
            DatumTransformation dt = new DatumTransformation();
            bool newDatum = true;
            bool defaultDatum = false;
            bool direction = false;
            while (reader.IsStartElement() || reader.Name != "Datum")
            {
                if (reader.IsStartElement())
                {
                    string value = reader.ReadString();
                    switch (reader.Name)
                    {
                        // These EPSG codes are read and ignored so they do not fall into the
                        // default branch and become transformation parameters.
                        case "GlobalDatumEPSG":
                        case "GlobalGeogCSEPSG":
                            break;
                        case "Name":
                            d.Name = d.DisplayName = value;
                            break;
                        case "SystemID":
                            dt.ComponentID = Component.CreateID(Authority.Brimeto, value);
                            d.ComponentID = Component.CreateID(Authority.Brimeto, value);
                            // d.Name is the dictionary key, so Name must come before SystemID, and
                            // a null name makes ContainsKey throw. Swapping d here discards the ID
                            // just set and keeps the earlier datum's ID.
                            if (datumDict.ContainsKey(d.Name))
                            {
                                d = datumDict[d.Name];
                                newDatum = false;
                            }

                            if (!_datumIDMapping.ContainsKey(dt.ComponentID))
                                _datumIDMapping.Add(dt.ComponentID, d.ComponentID);

                            break;
                        case "Type":
                            // The element text must match a TransformationType member name, or
                            // Enum.Parse throws.
                            dt.TransformationType = (TransformationType)Enum.Parse(typeof(TransformationType), value);
                            break;
                        case "Default":
                            // Only the exact text "true" counts; "True" or "1" leave this false.
                            defaultDatum = (value == "true");
                            break;
                        case "Ellipsoid":
                            // Throws KeyNotFoundException if the name is not an ellipsoid read
                            // earlier.
                            d.EllipsoidID = _ellipsoidName2IDDict[value];
                            break;
                        case "Direction":
                            // Any value other than LocalToWGS84 is treated as a WGS 1984 to local
                            // transformation.
                            direction = value == "LocalToWGS84";
                            break;
                        case "DatumTransfoEPSG":
                            ComponentAlias transformationAlias = new ComponentAlias()
                            {
                                ComponentID = dt.ComponentID,
                                ComponentType = ComponentType.DatumTransformation.ToString(),
                                AliasAuthority = Authority.EPSG.ToString(),
                                AliasType = ComponentType.DatumTransformation.ToString(),
                                AliasID = Component.CreateID(Authority.EPSG, value)
                            };
                            Aliases.Add(transformationAlias);
                            break;
                        case "LocalDatumEPSG":
                        case "LocalGeogCSEPSG":
                            // Only the first element for a datum name adds datum and geographic CS
                            // aliases, so a repeated name does not give one datum duplicate
                            // aliases.
                            if (newDatum)
                            {
                                ComponentAlias alias = new ComponentAlias()
                                {
                                    ComponentID = d.ComponentID,
                                    ComponentType = ComponentType.Datum.ToString(),
                                    AliasAuthority = Authority.EPSG.ToString(),
                                    AliasType = reader.Name == "LocalDatumEPSG" ? ComponentType.Datum.ToString() : ComponentType.GeographicCS.ToString(),
                                    AliasID = Component.CreateID(Authority.EPSG, value)
                                };
                                Aliases.Add(alias);
                            }
                            break;
                        default:
                            // Any other non-empty child becomes a transformation parameter keyed
                            // by its element name; empty ones are skipped.
                            if (!string.IsNullOrEmpty(value))
                                dt.Parameters.Add(reader.Name, value);
                            break;
                    }
                }
                reader.Read();
            }
            // For a new datum the default transformation is set before the datum is stored; for a
            // repeated name a later Default of true overwrites the earlier choice, so the last
            // default wins.
            if (newDatum)
            {
                if (defaultDatum)
                    d.DefaultStaticTransformationID = dt.ComponentID;

                Datums.Add(d);
                datumDict.Add(d.Name, d);
            }
            else if (defaultDatum)
            {
                d.DefaultStaticTransformationID = dt.ComponentID;
            }
            dt.DisplayName = dt.Name = d.Name;
            // Example: with direction LocalToWGS84, From is this datum and To is the WGS84 marker;
            // otherwise the two are swapped. The marker is replaced once ZoneGroups opens.
            dt.FromDatumID = (direction ? d.ComponentID : WGS84ID);
            dt.ToDatumID = (direction ? WGS84ID : d.ComponentID);
            DatumTransformations.Add(dt);
        }

        void ProcessZoneGroup(XmlTextReader reader)
        {
            reader.Read();
            ZoneGroup zg = new ZoneGroup();
            // Name and SystemID are read with ReadString, but a Zone is passed on while the reader
            // is still on its start tag so ProcessZone can walk its children; any other child
            // element throws and fails the whole read.
            while (reader.IsStartElement() || reader.Name != "ZoneGroup")
            {
                if (reader.IsStartElement())
                {
                    switch (reader.Name)
                    {
                        case "Name": zg.Name = zg.DisplayName = reader.ReadString(); break;
                        case "SystemID": zg.ComponentID = Component.CreateID(Authority.Brimeto, reader.ReadString()); break;
                        case "Zones": break;
                        case "Zone": ProcessZone(reader, zg); break;
                        default: throw new Exception("error");
                    }
                }
                reader.Read();
            }
            ZoneGroups.Add(zg);
        }

        void ProcessZone(XmlTextReader reader, ZoneGroup zg)
        {
            reader.Read();
            // The group ID is copied now, so the group's SystemID must appear before its zones or
            // they receive an unset group ID.
            Zone z = new Zone()
            {
                ZoneGroupID = zg.ComponentID,
                ParentID = zg.ComponentID
            };

            while (reader.IsStartElement() || reader.Name != "Zone")
            {
                if (reader.IsStartElement())
                {
                    // The method attribute is read before ReadString because afterwards the reader
                    // sits on the end tag, which has no attributes.
                    string transfType = reader.GetAttribute("method");
                    string value = reader.ReadString();
                    switch (reader.Name)
                    {
                        case "Name": z.Name = z.DisplayName = value; break;
                        case "SystemID": z.ComponentID = Component.CreateID(Authority.Brimeto, value); break;
                        case "SouthAzimuth": z.SouthAzimuth = bool.Parse(value); break;
                        case "GridOrientation": z.GridOrientation = (GridOrientation)Enum.Parse(typeof(GridOrientation), value); break;
                        case "HorizontalUnits": z.HorizontalUnits = GetLinearUnit(value); break;
                        case "VerticalUnits": z.VerticalUnits = GetLinearUnit(value); break;
                        case "Type": z.ProjectionType = (ProjectionType)Enum.Parse(typeof(ProjectionType), value); break;
                        case "MinimumLatitude":
                            // Extents is created on the first bound seen; bounds that never appear
                            // keep the Extents defaults, and a zone with no bounds keeps a null
                            // Extents.
                            if (z.Extents == null)
                                z.Extents = new Extents();
                            z.Extents.MinLat = SerializerUtilities.ConvertDMS(value);
                            break;
                        case "MaximumLatitude":
                            if (z.Extents == null)
                                z.Extents = new Extents();
                            z.Extents.MaxLat = SerializerUtilities.ConvertDMS(value);
                            break;
                        case "MinimumLongitude":
                            if (z.Extents == null)
                                z.Extents = new Extents();
                            z.Extents.MinLon = SerializerUtilities.ConvertDMS(value);
                            break;
                        case "MaximumLongitude":
                            if (z.Extents == null)
                                z.Extents = new Extents();
                            z.Extents.MaxLon = SerializerUtilities.ConvertDMS(value);
                            break;
                        case "DatumRef":
                            if (!string.IsNullOrEmpty(value))
                            {
                                // Datums are matched by Name, the first match wins, and a
                                // non-empty name with no match throws.
                                Datum d = Datums.FirstOrDefault(dd => dd.Name == value);
                                if (d == null)
                                    throw new Exception(string.Format("Invalid datum reference for {0}", z.Name));
                                z.DefaultDatumID = d.ComponentID;
                                // With a method other than WGS84Datum, looks for transformations
                                // of that type with this datum at either end. Example: if the
                                // datum has two transformations of that type, the count is 2 and
                                // no default is set. The attribute text must name a
                                // TransformationType or Enum.Parse throws.
                                if (!string.IsNullOrEmpty(transfType) && transfType != "WGS84Datum")
                                {
                                    var dt = DatumTransformations.Where(x => x.FromDatumID == d.ComponentID || x.ToDatumID == d.ComponentID).Where(x => x.TransformationType == (TransformationType)Enum.Parse(typeof(TransformationType), transfType));
                                    if (dt.Count() == 1)
                                        z.DefaultDatumTransformationID = dt.First().ComponentID;
                                }
                            }
                            break;
                        case "Geoid":
                            // Geoids are matched by Name; an empty value leaves the zone without a
                            // default geoid.
                            if (!string.IsNullOrEmpty(value))
                            {
                                Geoid g = Geoids.FirstOrDefault(gg => gg.Name == value);
                                if (g == null)
                                    throw new Exception(string.Format("Invalid geoid reference for {0}", z.Name));
                                z.DefaultGeoidID = g.ComponentID;
                            }
                            break;
                        case "ProjCSEPSG":
                        case "CompdCSEPSG":
                            // The alias takes whatever ComponentID holds at this point, so
                            // SystemID needs to come before these elements for the alias to point
                            // at the zone.
                            ComponentAlias alias = new ComponentAlias()
                            {
                                ComponentID = z.ComponentID,
                                ComponentType = ComponentType.Zone.ToString(),
                                AliasAuthority = Authority.EPSG.ToString(),
                                AliasType = reader.Name == "ProjCSEPSG" ? ComponentType.Zone.ToString() : ComponentType.CompoundedCS.ToString(),
                                AliasID = Component.CreateID(Authority.EPSG, value)
                            };
                            Aliases.Add(alias);
                            break;
                        default:
                            if (!string.IsNullOrEmpty(value))
                                z.Parameters.Add(reader.Name, value);

                            // Names are recorded under the zone's ProjectionType as it stands now,
                            // so a Type element placed after the parameters files them under the
                            // enum's default value. Names are recorded even when the value is
                            // empty.
                            if (!_projectionParamDict.ContainsKey(z.ProjectionType.ToString()))
                                _projectionParamDict.Add(z.ProjectionType.ToString(), new List<string>());

                            if (!_projectionParamDict[z.ProjectionType.ToString()].Contains(reader.Name))
                                _projectionParamDict[z.ProjectionType.ToString()].Add(reader.Name);

                            break;
                    }
                }
                reader.Read();
            }
            Zones.Add(z);
        }

        /// <summary>
        /// Maps the unit words used in the XML to LinearUnit; any other text throws
        /// ArgumentException, which ReadCSDDatabase turns into a false return with that message.
        /// </summary>
        LinearUnit GetLinearUnit(string value)
        {
            switch (value)
            {
                case "Metres":
                    return LinearUnit.Metre;
                case "USSurveyFeet":
                    return LinearUnit.USSurveyFoot;
                case "InternationalFeet":
                    return LinearUnit.InternationalFoot;
                case "Chains":
                    return LinearUnit.InternationalChain;
                case "NamibianMetres":
                    return LinearUnit.GermanLegalMetre;
                case "Yards":
                    return LinearUnit.InternationalYard;
                default:
                    throw new ArgumentException("No LinearUnit available for Csd unit '" + value + "'");
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Clears each collection before dropping it, so lists a caller took from the fields are
        /// emptied too; results must be read or copied before disposing. After this call every
        /// collection field and DBInfo are null.
        /// </summary>
        public void Dispose()
        {
            datumDict.Clear();
            _ellipsoidName2IDDict?.Clear();
            _datumIDMapping?.Clear();
            DBInfo = null;
            Aliases.Clear();
            Ellipsoids.Clear();
            Geoids.Clear();
            Datums.Clear();
            DatumTransformations.Clear();
            ZoneGroups.Clear();
            Zones.Clear();
            _projectionParamDict.Clear();

            datumDict = null;
            _ellipsoidName2IDDict = null;
            _datumIDMapping = null;
            Aliases = null;
            Ellipsoids = null;
            Geoids = null;
            Datums = null;
            DatumTransformations = null;
            ZoneGroups = null;
            Zones = null;
            _projectionParamDict = null;
        }

        #endregion
    }
}
