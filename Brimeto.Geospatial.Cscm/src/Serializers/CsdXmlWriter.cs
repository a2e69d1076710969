/*
 * Builds one XML document of the whole component store in the CSD layout: a root element carrying
 * version attributes, then Ellipsoids, Datums, Geoids and ZoneGroups with their Zones, in that
 * order. Every section reads its components and EPSG aliases through IComponentService and picks
 * each component's aliases by ComponentID and, where needed, AliasType. The Datums section is
 * built from the non-time-dependent datum transformations, each tied to a static parent datum.
 * AddSimpleNode and AddAttribute append to the document being built, and GetCsdUnit and ToDMS
 * format units and angles. Any exception during the build makes WriteXmlDatabase return null
 * instead of a partial document.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Linq;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.StorageModel;
using Brimeto.Geospatial.Cscm.Serializers;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal class CsdXmlWriter
    {
        /// <summary>
        /// Several steps below throw on missing data: First when no datum is named "WGS 1984", and
        /// the dictionary lookups when a referenced ID is absent. The catch at the end turns every
        /// such case into a null result.
        /// </summary>
        internal XmlDocument WriteXmlDatabase(IComponentService componentService)
        {
            XmlDocument doc = new XmlDocument();

            try
            {
                VersionInfo vi = componentService.GetVersionInfo();

                XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                // DocumentElement is still null here, so the declaration becomes the first child
                // and the root appended next follows it.
                doc.InsertBefore(xmldecl, doc.DocumentElement);

                XmlElement root = doc.CreateElement("BrimetoCoordinateSystemDatabase");
                doc.AppendChild(root);

                AddAttribute("version", vi.Version, root);
                AddAttribute("databaseVersion", vi.DatabaseVersion.ToString(), root);
                AddAttribute("lastSystemID", "999", root);
                AddAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance", root);
                // The xsi prefix is bound to the namespace URI passed in; the matching xmlns:xsi
                // declaration is the plain attribute written just above.
                AddAttribute("xsi:noNamespaceSchemaLocation", "CoordSystemDBSchema-1.2.xsd", root, "http://www.w3.org/2001/XMLSchema-instance");

                // Ellipsoids
                XmlElement e = doc.CreateElement("Ellipsoids"); root.AppendChild(e);
                // The variable ea is reused by every section and is reassigned for datums, geoids
                // and zones; each section filters it by ComponentID.
                IEnumerable<ComponentAlias> ea = componentService.ListAliases<Ellipsoid>(Authority.EPSG);
                foreach (Ellipsoid ee in componentService.ListComponents<Ellipsoid>())
                {
                    XmlElement ev = doc.CreateElement("Ellipsoid"); e.AppendChild(ev);
                    AddSimpleNode("Name", ee.Name, ev);
                    AddSimpleNode("SystemID", Component.BaseID(ee.ComponentID), ev);
                    // The custom format drops trailing zeros and keeps up to 19 decimals:
                    // 6378137.000 gives "6378137" and 6356752.3142 gives "6356752.3142". A value
                    // of zero formats as an empty string, so AddSimpleNode writes an empty
                    // element.
                    AddSimpleNode("SemiMajorAxis", ee.SemiMajorAxis.ToString("#.###################", CultureInfo.InvariantCulture), ev);
                    AddSimpleNode("SemiMinorAxis", ee.SemiMinorAxis.ToString("#.###################", CultureInfo.InvariantCulture), ev);
                    foreach (ComponentAlias ca in ea.Where(a => a.ComponentID == ee.ComponentID))
                    {
                        AddSimpleNode("EllipsoidEPSG", ca.AliasCode, ev);
                    }
                }

                // Datums
                XmlElement d = doc.CreateElement("Datums"); root.AppendChild(d);
                // Datum and transformation aliases are merged into one list so that each Datum
                // element can look up both kinds; AliasType tells them apart.
                List<ComponentAlias> datumAliases = componentService.ListAliases<Datum>(Authority.EPSG).ToList();
                datumAliases.AddRange(componentService.ListAliases<DatumTransformation>(Authority.EPSG));
                ea = datumAliases;
                IDictionary<string, Ellipsoid> ellips = componentService.ListComponents<Ellipsoid>().ToDictionary(ell => ell.ComponentID, ell => ell);
                // Only static datums are keyed here, and the parent-datum and default-datum
                // lookups below use this map. An ID missing from it throws KeyNotFoundException.
                IDictionary<string, Datum> datums = componentService.ListComponents<Datum>().Where(dat => dat.IsDynamic == false).ToDictionary(dat => dat.ComponentID, dat => dat);
                String wgs84ID = componentService.ListComponents<Datum>().First(dat => dat.Name == "WGS 1984").ComponentID;
                // Time-dependent transformations get no Datum element.
                IEnumerable<DatumTransformation> transformations = componentService.ListComponents<DatumTransformation>().Where(dt => dt.TransformationType != TransformationType.TimeDependent);
                foreach (DatumTransformation dt in transformations)
                {
                    XmlElement x = doc.CreateElement("Datum"); d.AppendChild(x);
                    AddSimpleNode("Name", dt.Name, x);
                    AddSimpleNode("Type", dt.TransformationType.ToString(), x);
                    AddSimpleNode("SystemID", Component.BaseID(dt.ComponentID), x);

                    // The local datum is the side that is not WGS 84. For example, FromDatumID =
                    // wgs84ID and ToDatumID = X gives parent X and direction WGS84ToLocal;
                    // otherwise the source datum is the parent and the direction is LocalToWGS84.
                    bool fromWGS84 = (dt.FromDatumID == wgs84ID);
                    string parentDatumID = fromWGS84 ? dt.ToDatumID : dt.FromDatumID;
                    var parentDatum = datums[parentDatumID];

                    // Default is true only for the transformation that the parent datum names as
                    // its DefaultStaticTransformationID.
                    bool isDefault = dt.ComponentID == parentDatum.DefaultStaticTransformationID;
                    AddSimpleNode("Default", isDefault ? "true" : "false", x);

                    AddSimpleNode("Ellipsoid", ellips[parentDatum.EllipsoidID].Name, x);
                    AddSimpleNode("Direction", fromWGS84 ? "WGS84ToLocal" : "LocalToWGS84", x);
                    // Each parameter becomes an element named by its key, in the dictionary's
                    // enumeration order.
                    foreach (String p in dt.Parameters.Keys)
                        AddSimpleNode(p, dt.Parameters[p], x);

                    // FirstOrDefault writes at most one alias of each type, even if more than one
                    // matches.
                    var ca = ea.FirstOrDefault(a => a.ComponentID == dt.ComponentID && a.AliasType == ComponentType.DatumTransformation.ToString());
                    if (ca != null)
                        AddSimpleNode("DatumTransfoEPSG", ca.AliasCode, x);

                    ca = ea.FirstOrDefault(a => a.ComponentID == parentDatum.ComponentID && a.AliasType == ComponentType.Datum.ToString());
                    if (ca != null)
                    {
                        AddSimpleNode("LocalDatumEPSG", ca.AliasCode, x);
                        // The global code is written only together with a local datum alias, as a
                        // constant.
                        AddSimpleNode("GlobalDatumEPSG", "6326", x);
                    }

                    ca = ea.FirstOrDefault(a => a.ComponentID == parentDatum.ComponentID && a.AliasType == ComponentType.GeographicCS.ToString());
                    if (ca != null)
                    {
                        AddSimpleNode("LocalGeogCSEPSG", ca.AliasCode, x);
                        AddSimpleNode("GlobalGeogCSEPSG", "4326", x);
                    }
                }

                // Geoids
                e = doc.CreateElement("Geoids"); root.AppendChild(e);
                ea = componentService.ListAliases<Geoid>(Authority.EPSG);
                var geoids = componentService.ListComponents<Geoid>();
                foreach (Geoid g in geoids)
                {
                    XmlElement v = doc.CreateElement("Geoid"); e.AppendChild(v);

                    AddSimpleNode("Name", g.Name, v);
                    AddSimpleNode("SystemID", Component.BaseID(g.ComponentID), v);
                    AddSimpleNode("GridFileName", g.GridFileName, v);

                    foreach (ComponentAlias ca in ea.Where(a => a.ComponentID == g.ComponentID))
                    {
                        if (ca.AliasType == ComponentType.VerticalDatum.ToString())
                        {
                            AddSimpleNode("VertDatumEPSG", ca.AliasCode, v);
                        }
                        if (ca.AliasType == ComponentType.VerticalCS.ToString())
                        {
                            AddSimpleNode("VertCSEPSG", ca.AliasCode, v);
                        }
                    }
                }

                // Zones and ZoneGroups
                IEnumerable<Zone> zones = componentService.ListComponents<Zone>();
                ea = componentService.ListAliases<Zone>(Authority.EPSG);
                XmlElement zoneGroups = doc.CreateElement("ZoneGroups"); root.AppendChild(zoneGroups);
                // Maps a geoid's ComponentID to its name for each zone's Geoid element.
                IDictionary<string, string> geoidMap = geoids.ToDictionary(g => g.ComponentID, g => g.Name);
                // A zone may name a time-dependent transformation, which the datums above leave out.
                IDictionary<string, DatumTransformation> dtMap = componentService.ListComponents<DatumTransformation>().ToDictionary(dt => dt.ComponentID, dt => dt);
                foreach (ZoneGroup zonegroup in componentService.ListComponents<ZoneGroup>())
                {
                    XmlElement zg = doc.CreateElement("ZoneGroup"); zoneGroups.AppendChild(zg);

                    AddSimpleNode("Name", zonegroup.Name, zg);
                    AddSimpleNode("SystemID", Component.BaseID(zonegroup.ComponentID), zg);

                    XmlElement zonesElement = doc.CreateElement("Zones"); zg.AppendChild(zonesElement);
                    // Zones are matched to their group by ZoneGroupID, so a zone whose ZoneGroupID
                    // matches no group is not written.
                    foreach (Zone z in zones.Where(z => z.ZoneGroupID == zonegroup.ComponentID))
                    {
                        XmlElement zone = doc.CreateElement("Zone"); zonesElement.AppendChild(zone);

                        AddSimpleNode("Name", z.Name, zone);
                        AddSimpleNode("Type", z.ProjectionType.ToString(), zone);
                        AddSimpleNode("SystemID", Component.BaseID(z.ComponentID), zone);

                        AddSimpleNode("SouthAzimuth", z.SouthAzimuth ? "true" : "false", zone);
                        AddSimpleNode("GridOrientation", z.GridOrientation.ToString(), zone);
                        AddSimpleNode("HorizontalUnits", GetCsdUnit(z.HorizontalUnits), zone);
                        AddSimpleNode("VerticalUnits", GetCsdUnit(z.VerticalUnits), zone);

                        // Without extents the four bound elements are left out entirely instead of
                        // being written empty.
                        if (z.Extents != null)
                        {
                            AddSimpleNode("MinimumLatitude", ToDMS(z.Extents.MinLat), zone);
                            AddSimpleNode("MaximumLatitude", ToDMS(z.Extents.MaxLat), zone);
                            AddSimpleNode("MinimumLongitude", ToDMS(z.Extents.MinLon), zone);
                            AddSimpleNode("MaximumLongitude", ToDMS(z.Extents.MaxLon), zone);
                        }

                        XmlElement v = zone.OwnerDocument.CreateElement("DatumRef");
                        // The default transformation takes precedence over the default datum, and
                        // NoDatum is written when neither is set. DatumRef is always appended.
                        if (!string.IsNullOrEmpty(z.DefaultDatumTransformationID))
                        {
                            DatumTransformation dt = dtMap[z.DefaultDatumTransformationID];
                            AddAttribute("method", dt.TransformationType.ToString(), v);
                            v.InnerText = dt.Name;
                        }
                        else if (!string.IsNullOrEmpty(z.DefaultDatumID))
                        {
                            AddAttribute("method", "WGS84Datum", v);
                            // The datum name comes from the static-only map built above.
                            v.InnerText = datums[z.DefaultDatumID].Name;
                        }
                        else
                        {
                            AddAttribute("method", "NoDatum", v);
                        }
                        zone.AppendChild(v);

                        // With no default geoid the value is null, which gives an empty Geoid
                        // element.
                        AddSimpleNode("Geoid", !string.IsNullOrEmpty(z.DefaultGeoidID) ? geoidMap[z.DefaultGeoidID] : null, zone);

                        foreach (String p in z.Parameters.Keys)
                            AddSimpleNode(p, z.Parameters[p], zone);

                        var alias = ea.Where(a => a.ComponentID == z.ComponentID);
                        // The Zone alias supplies ProjCSEPSG and the CompoundedCS alias supplies
                        // CompdCSEPSG; only the first of each is written.
                        var ca = alias.FirstOrDefault(a => a.AliasType == ComponentType.Zone.ToString());
                        if (ca != null) AddSimpleNode("ProjCSEPSG", ca.AliasCode, zone);
                        ca = alias.FirstOrDefault(a => a.AliasType == ComponentType.CompoundedCS.ToString());
                        if (ca != null) AddSimpleNode("CompdCSEPSG", ca.AliasCode, zone);
                    }
                }

                return doc;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        ///Appends a XML Node to the parent element.
        /// </summary>
        private void AddSimpleNode(string name, string value, XmlElement parent)
        {
            // Null or empty values still produce an empty element, so the element name is present
            // whatever the value.
            if (string.IsNullOrEmpty(value))
            {
                XmlNode element = parent.OwnerDocument.CreateNode(XmlNodeType.Element, name, null);
                parent.AppendChild(element);
            }
            else
            {
                XmlElement element = parent.OwnerDocument.CreateElement(name);
                element.InnerText = value;
                parent.AppendChild(element);
            }
        }

        /// <summary>
        /// Add element's attributes.
        /// </summary>
        private void AddAttribute(string name, string value, XmlElement parent, string namespaceURI = null)
        {
            // With a namespace URI, a prefixed name such as "xsi:..." is bound to that URI;
            // without one, the attribute is created with the name exactly as given.
            XmlAttribute attr = namespaceURI == null ? parent.OwnerDocument.CreateAttribute(name) : parent.OwnerDocument.CreateAttribute(name, namespaceURI);
            attr.Value = value;
            parent.Attributes.Append(attr);
        }

        /// <summary>
        /// The CSD name of a unit, as CsdXmlReader.GetLinearUnit reads it.
        /// </summary>
        private string GetCsdUnit(LinearUnit unit)
        {
            // Units not listed fall back to their enum member name.
            switch (unit)
            {
                case LinearUnit.Metre: return "Metres";
                case LinearUnit.USSurveyFoot: return "USSurveyFeet";
                case LinearUnit.InternationalFoot: return "InternationalFeet";
                case LinearUnit.InternationalChain: return "Chains";
                case LinearUnit.GermanLegalMetre: return "NamibianMetres";
                case LinearUnit.InternationalYard: return "Yards";
                default: return unit.ToString();
            }
        }

        /// <summary>
        /// Formats decimal degrees as "D MM SS.ss". The sign is taken off first and the absolute
        /// value is split: -33.5 gives 33 degrees, 0.5 × 60 = 30 minutes and 0 seconds, written as
        /// "-33 30 00".
        /// </summary>
        private string ToDMS(double angle)
        {
            bool isNegative = (angle < 0);
            if (isNegative) angle *= -1;

            // The casts truncate, which is the same as flooring because the angle is non-negative
            // at this point.
            int degrees = (int)angle;
            angle -= degrees;
            angle *= 60;

            int minutes = (int)angle;
            angle -= minutes;
            double rseconds = Math.Round(angle * 60d, 2);
            // Rounding can reach 60 seconds, so the value is carried into minutes and then into
            // degrees. For example, about 10.9999999 gives 10°, 59′ and 59.9996″, which rounds to
            // 60 and becomes "11 00 00" instead of "10 59 60".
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

            // The sign follows the input, not the rounded result: -0.000001 is written as "-0 00
            // 00".
            string sign = isNegative ? "-" : "";

            // Minutes are padded to two digits, and seconds to two integer digits with up to two
            // decimals, so 5.25 seconds becomes "05.25".
            return sign + string.Format(CultureInfo.InvariantCulture, "{0:#0} {1:00} {2:00.##}", degrees, minutes, rseconds);
        }
    }
}
