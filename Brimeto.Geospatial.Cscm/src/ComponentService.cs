using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Newtonsoft.Json;
using Brimeto.Geospatial.Cscm.ObjectModel;
using Brimeto.Geospatial.Cscm.Serializers;
using Brimeto.Geospatial.Cscm.StorageModel;
using Brimeto.Geospatial.Cscm.Utils;

namespace Brimeto.Geospatial.Cscm
{
   /// <summary>
   /// This class provides the ability to query and update the COORD database.
   /// </summary>

   public class ComponentService : IComponentService
   {
      readonly IDateTimeNow dateTimeNow;
      readonly IDbContext dbContext;

      /// <summary>
      /// Initialise the component service.
      /// </summary>
      /// <param name="dbContext">An instance of the .net core database context.</param>
      /// <param name="dateTimeNow">Get the utc timestamp - for use in testing</param>
      public ComponentService(IDbContext dbContext, IDateTimeNow dateTimeNow = null)
      {
         this.dbContext = dbContext;
         this.dateTimeNow = dateTimeNow ?? new UtcNow();
      }

      /// <summary>
      /// Specifiy the scope and status of components returned from the ListComponents functions. If not specified,
      /// components are not filtered by scope or status.
      /// </summary>
      public ComponentFilter ComponentFilter { get; set; }

      /// <summary>
      /// Specify the file system path to find geodat files (needed to support GetRFTIBs and GetFileSize functions).
      /// </summary>
      public string GeodataFilesPath { get; set; }

      #region ComponentService Interface

      /// <summary>
      /// Get a Component Alias from a provided ID or from a name-spaced global ID, as in "EPSG:4326". The IDs used as
      /// keys in the CSD are returned by the AliasID properties of the objects specified in the CSD.
      /// </summary>
      /// <param name="aliasID">The id of the Alias, or a global id for the item as defined by the defining authority.</param>
      /// <returns></returns>
      public ComponentAlias GetAlias(string aliasID)
      {
         return dbContext.ComponentAliasTable.SingleOrDefault(aa => aa.AliasID == aliasID);
      }

      /// <summary>
      /// Get a Component Alias where the component type, alias authority and component id are known - but not the aliasID. This function
      /// can be used, for example, to retrieve the ESPG authority for a given ellipsoid component. The function will return the first alias
      /// matching the provided alias authority.
      /// </summary>
      /// <param name="aliasAuthority">The global authority of interest.</param>
      /// <param name="componentID">The provided component id.</param>
      public ComponentAlias GetAlias<T>(Authority aliasAuthority, string componentID) where T : ComponentBase, new()
      {
         return dbContext.ComponentAliasTable
            .FirstOrDefault(aa => aa.ComponentType == typeof(T).Name
                                  && aa.ComponentID == componentID
                                  && aa.AliasAuthority == aliasAuthority.ToString());
      }

      /// <summary>
      /// List all Aliases, optionally for a given ComponentType and ComponentID.
      /// </summary>
      /// <param name="componentType">Only return componnets of this type.</param>
      /// <param name="componentID">The id of a component - only Aliases associated with this component will be returned.</param>
      /// <returns></returns>
      public IEnumerable<ComponentAlias> ListAliases(ComponentType componentType, string componentID)
      {
         return dbContext.ComponentAliasTable.Where(aa =>
            (string.IsNullOrEmpty(componentType.ToString()) || aa.ComponentType == componentType.ToString())
            && (string.IsNullOrEmpty(componentID) || aa.ComponentID == componentID)).ToList();
      }

      /// <summary>
      /// Get an area of interest component, as defined by an area id.
      /// </summary>
      /// <param name="areaID">The id of the areaof interest to be returned.</param>
      public AreaOfInterest GetAreaOfInterest(string areaID)
      {
         return dbContext.AreaOfInterestTable.SingleOrDefault(aa => aa.AreaID == areaID);
      }

      /// <summary>
      /// Get a COORD component based upon its ComponentID.
      /// </summary>
      /// <typeparam name="T">The type of object of asked for, for instance Zone, Ellipsoid, etc.</typeparam>
      /// <param name="componentID">The ComponentID of the requested item. These are defined in the CSD, and accessible from the
      /// ComponentID property of specified objects. Objects returned from this funxtion have the DeserializeJSON function called
      /// to populate defaults.</param>
      /// <returns></returns>
      public T GetComponent<T>(string componentID) where T : ComponentBase, new()
      {
         if (string.IsNullOrEmpty(componentID)) return null;
         var storageObj = dbContext.ComponentTable.SingleOrDefault(cc => cc.ComponentID == componentID && cc.Type == typeof(T).Name);

         if(!string.IsNullOrEmpty(storageObj?.ComponentJSON))
            return ComponentBase.CreateComponent<T>(storageObj.ComponentJSON) as T;

         return null;
      }

      /// <summary>
      /// Retrieve a coordinate system component from the provided alias data.
      /// This function provides an alternate method to call GetAlias and then GetComponent. The two are functionally
      /// equivalent.
      /// </summary>
      /// <typeparam name="T">The type of object being queried for.</typeparam>
      /// <param name="aliasNameOrCode">The alias, which can be a namespaced globally unique id, as in "NAD83(2011)", or just a code,
      /// as in "NAD83". If only the code is provided in aliasName, supplying the aliasAuthority and aliasType will allow that to be
      /// provide more resolution.</param>
      /// <param name="aliasAuthority">The global authority which defines the component of interest.</param>
      /// <param name="aliasType">The alias type, usually datum or coordinate system.</param>
      /// <returns></returns>
      public T GetComponentByAlias<T>(string aliasNameOrCode, Authority? aliasAuthority, ComponentType? aliasType) where T : ComponentBase, new()
      {
         if (string.IsNullOrEmpty(aliasNameOrCode)) return null;

         string partialID = null;
         if (int.TryParse(aliasNameOrCode, out var intVal))
            partialID = $":{intVal}";

         var aliasTypeName = aliasType == null ? typeof(T).Name : aliasType.ToString();
         var result = dbContext.ComponentAliasTable.FirstOrDefault(aa => aa.ComponentType == typeof(T).Name &&
                      ((null == aliasAuthority || aa.AliasAuthority == aliasAuthority.ToString())) &&
                      aa.AliasType == aliasTypeName &&
                      (aa.AliasID == aliasNameOrCode ||
                       aa.AliasName == aliasNameOrCode ||
                       (partialID != null && aa.AliasID.EndsWith(partialID))));

         if (null == result)
            return null;

         if (typeof(T).Name == nameof(CoordinateSystem) && result.ComponentID.StartsWith("TCID:"))
            return CoordinateSystem.FromCompositeID(result.ComponentID) as T;

         return GetComponent<T>(result.ComponentID);
      }

      /// <summary>
      /// Returns an enumeration of files used by a given COORD component.
      /// </summary>
      /// <typeparam name="T">The type of COORD component of interest.</typeparam>
      /// <param name="componentID">The id of the component. The files returned will be required by the ListComponents
      /// named to provide a valid response.</param>
      /// <returns></returns>
      public IEnumerable<string> ListFiles<T>(string componentID) where T : ComponentBase, new()
      {
         if (!string.IsNullOrEmpty(componentID))
         {
            var component = GetComponent<T>(componentID);

            if (null != component)
            {
               switch (component)
               {
                  case Geoid g:
                     return new[] { g.GridFileName };
                  case DatumTransformation dt:
                     var transformationFiles = dt.Parameters.Where(kv => DatumTransformation.FilePropertyNames.Contains(kv.Key) && !string.IsNullOrEmpty(kv.Value)).Select(kv => kv.Value).ToArray();
                     if (!string.IsNullOrEmpty(dt.RtdFileName))
                        transformationFiles = transformationFiles.Concat(new[] { dt.RtdFileName }).ToArray();
                     if (!string.IsNullOrEmpty(dt.CombinedDatumGrid))
                        transformationFiles = transformationFiles.Concat(new[] { dt.CombinedDatumGrid }).ToArray();
                     return transformationFiles;
                  case Zone z:
                     var zoneFiles = z.Parameters.Where(kv => Zone.FilePropertyNames.Contains(kv.Key) && !string.IsNullOrEmpty(kv.Value)).Select(kv => kv.Value).ToArray();
                     if (!string.IsNullOrEmpty(z.SnakeGridFile))
                        zoneFiles = zoneFiles.Concat(new[] { z.SnakeGridFile }).ToArray();
                     return zoneFiles;
                  case DisplacementModel dm:
                     return new[] { dm.FileName };
               }
            }
         }

         return Array.Empty<string>();
      }

      /// <summary>
      /// Used for dynamic datum transformations.
      /// </summary>
      /// <param name="fileName">The name of the file, relative to the GeodataFilesPath property.</param>
      public long GetFileSize(string fileName)
      {
         if (string.IsNullOrEmpty(GeodataFilesPath))
            throw new InvalidOperationException("Please specify a value for the GeodataFilesPath property");

         try
         {
            var filePath = LocateFile(Path.GetFileName(fileName));
            if (File.Exists(filePath))
               return new FileInfo(filePath).Length;
         }
         catch { }

         return -1L;
      }

      /// <summary>
      /// Returns version information about the CSD version being used. This is the same data contained in the
      /// projectDB element of a CSD XML file.
      /// </summary>
      public VersionInfo GetVersionInfo()
      {
         return dbContext.DatabaseInfoTable.FirstOrDefault();
      }

      /// <summary>
      /// Get a CSIB (Cartographic System Interchange Blob) - a binary blob containing the
      /// complete specification of a coordinate system.
      /// </summary>
      /// <param name="zoneComponentID">The Zone id returned from a call to list zones with the provided datum and geoid.</param>
      /// <param name="datumComponentID">The Datum id returned from a call to ListDatums.</param>
      /// <param name="geoidComponentID">The Geoid id returned from a call to ListGeoids.</param>
      /// <param name="hunit">The linear unit for horizontal measurements.</param>
      /// <param name="vunit">The linear unit for vertical measurements.</param>
      /// <param name="datumTransformationComponentID">The id of the datum transformation to use (or null for the default).</param>
      /// <returns></returns>
      public sbyte[] GetCSIB(string zoneComponentID, string datumComponentID, string geoidComponentID,
         LinearUnit? hunit, LinearUnit? vunit, string datumTransformationComponentID = null)
      {
         var zone = GetComponent<Zone>(zoneComponentID);
         var geoid = GetComponent<Geoid>(geoidComponentID);
         var datum = GetComponent<Datum>(datumComponentID);
         if (null == datum)
            throw new InvalidOperationException("Unable to resolve datum from provided datumComponentId " + datumComponentID);
         if (datum.IsDynamic && !string.IsNullOrEmpty(datum.CorrelativeDatumComponentID))
            datum = GetComponent<Datum>(datum.CorrelativeDatumComponentID);
         var datumTransId = datum.DefaultStaticTransformationID;
         if (!string.IsNullOrEmpty(datumTransformationComponentID))
            datumTransId = datumTransformationComponentID;
         var datumTransformation = GetComponent<DatumTransformation>(datumTransId);
         var ellipsoid = GetComponent<Ellipsoid>(datum.EllipsoidID);
         return CsibWriter.WriteCSIB(null, zone, datum, datumTransformation, ellipsoid, geoid, hunit, vunit);
      }

      /// <summary>
      /// Get a RFTIB (Rigorous file transformation information blob) - the binary blob containing the complete specification
      /// of a file-based transformation. To compute the transformation, the geoid heights, datum transformation and zone
      /// must all be combined from the CSD.
      ///
      /// The method requires at least one of the datums to be a dynamic datum - the current epoch is then matched to the epochs of
      /// an appropriate set of grid files for the transformation. The current date is used as the reference date for the transformation.
      /// </summary>
      /// <param name="datumFromID">The id of the datum to transform the other datum to. The units and axis orders will be the same as datumToID.</param>
      /// <param name="datumToID">The id of the datum to transform to the other datum. The units and axis orders will be the same as datumFromID.</param>
      /// <returns></returns>
      public sbyte[] GetRFTIB(string datumFromID, string datumToID)
      {
         if (string.IsNullOrEmpty(GeodataFilesPath))
            throw new InvalidOperationException("Please specify a value for the GeodataFilesPath property");
         var datumFrom = GetComponent<Datum>(datumFromID);
         var datumTo = GetComponent<Datum>(datumToID);
         if(null != datumFrom && !datumFrom.IsDynamic)
         {
            var correlativeFromID = datumFrom.CorrelativeDatumComponentID;
            datumFrom = null;
            if(!string.IsNullOrEmpty(correlativeFromID))
               datumFrom = GetComponent<Datum>(correlativeFromID);
         }

         if(null != datumTo && !datumTo.IsDynamic)
         {
            var correlativeToID = datumTo.CorrelativeDatumComponentID;
            datumTo = null;
            if(!string.IsNullOrEmpty(correlativeToID))
               datumTo = GetComponent<Datum>(correlativeToID);
         }

         if(null == datumFrom)
            throw new InvalidOperationException("Unable to resolve dynamic datum from provided datumComponentId " + datumFromID);
         if(null == datumTo)
            throw new InvalidOperationException("Unable to resolve dynamic datum from provided datumComponentId " + datumToID);
         var writer = new RftibWriter(this, GeodataFilesPath);
         return writer.GetRFTIB(datumFrom, datumTo);
      }

      #endregion

      #region Administration and Update Functions

      #region Listing

      /// <summary>
      /// Gets a list of aliases - which are dynamically generated, unique (by provided lookup paramaters) human-readable values for
      /// the coordinate system elements of a CSD. Because aliases are computed, .net applications that use the COORD database
      /// should use this function to obtain coordinate system elements for display to the user, and then retain the componentIDs
      /// and aliasIDs needed to retrieve the corresponding COORD component at a later time.
      /// </summary>
      /// <typeparam name="Component">The type of component (as named in the ComponentType enumeration) to return. If not
      /// provided, Aliases for all types are returned.</typeparam>
      /// <param name="aliasAuthority">The authority to filter aliases by.</param>
      /// <param name="aliasType">The alias type (Coordinate, Datum, Ellipsoid) of interest.</param>
      /// <param name="componentId">The id of the coordinate system component of interest.</param>
      public IEnumerable<ComponentAlias> ListAliases<Component>(Authority? aliasAuthority = null,
         string aliasType = null, string componentId = null) where Component : ComponentBase, new()
      {
         return dbContext.ComponentAliasTable.Where(aa =>
            aa.ComponentType == typeof(Component).Name &&
            ((null == aliasAuthority || aa.AliasAuthority == aliasAuthority.Value.ToString())) &&
            ((string.IsNullOrEmpty(aliasType) || aa.AliasType == aliasType)) &&
            ((string.IsNullOrEmpty(componentId) || aa.ComponentID == componentId))).ToArray();
      }

      /// <summary>
      /// Get a list of areas of interest that have been defined and accessible to the code.
      /// </summary>
      /// <param name="textMatch">Optional - only return areas of interest that match the provided text.</param>
      /// <returns></returns>
      public IEnumerable<AreaOfInterest> ListAreasOfInterest(string textMatch = null)
      {
         return dbContext.AreaOfInterestTable.Where(aa =>
            null == textMatch || aa.Name.Contains(textMatch) || aa.AreaID.Contains(textMatch)).ToArray();
      }

      /// <summary>
      /// Get areas of interest from the provided list of ids.
      /// </summary>
      /// <param name="areaIDs">The ids of areas of interest to return.</param>
      public IEnumerable<AreaOfInterest> ListAreasOfInterest(IEnumerable<string> areaIDs)
      {
         return dbContext.AreaOfInterestTable.Where(aa => areaIDs.Contains(aa.AreaID)).ToArray();
      }

      /// <summary>
      /// List components that have been deposited in the COORD database. This will include ALL components - querying for Zones will typically
      /// return dozens of zones, for instance.
      /// </summary>
      /// <typeparam name="T">The Type of component being asked for.</typeparam>
      /// <param name="textMatch">If provided, only return components that contain the provided text.</param>
      public IEnumerable<T> ListComponents<T>(string textMatch = null) where T : ComponentBase, new()
      {
         var scope = ComponentFilter?.ComponentScope;
         var status = ComponentFilter?.ComponentStatus;
         var components = dbContext.ComponentTable.Where(cc => cc.Type == typeof(T).Name
                                                               && (null == scope || cc.Scope.HasFlag(scope))
                                                               && (null == status || cc.Status == status)
                                                               && (null == textMatch ||
                                                                   cc.Comment.Contains(textMatch) ||
                                                                   cc.ComponentJSON.Contains(textMatch) ||
                                                                   cc.ModifiedBy.Contains(textMatch))).
            Select(cc => ComponentBase.CreateComponent<T>(cc.ComponentJSON) as T).ToList();

         if (components.Any())
         {
            if (ComponentFilter?.LatLon != null)
            {
               var excepts = new List<T>();
               foreach (var match in components)
               {
                  if (match.Extents == null)
                     excepts.Add(match);
                  else if (!match.Extents.IsGlobal)
                  {
                     if (string.IsNullOrEmpty(match.Extents.AreaID))
                     {
                        if (!match.Extents.Contains(ComponentFilter.LatLon))
                           excepts.Add(match);
                     }
                     else
                     {
                        var res = dbContext.AreaOfInterestTable.Where(aa => aa.AreaID == match.Extents.AreaID).Select(aa => aa.GetSplitPolygons()).Single();
                        if (!res.Any(aa => aa.Contains(ComponentFilter.LatLon)))
                           excepts.Add(match);
                     }
                  }
               }
               
               components = components.Except(excepts).ToList();
            }
         }

         return components.OrderBy(cc => cc.Extents?.ApproximateArea() ?? double.MaxValue);
      }

      /// <summary>
      /// List object that are children of a provided parent. Most components can have a null parent, in which case they are considered
      /// to be the top level element in their category. For instance, a null parentID, and a type of Datum, will return all datums that
      /// are not relative to other datums. Zone groups are a special case, where the parentID for all zones will *always* be the globally
      /// unique id of the zone group to which they belong (defined by the TCID element in the JSON).
      /// </summary>
      /// <param name="parentID">The parentID of the component being queried for. All results will be children of the provided
      /// component.</param>
      public IEnumerable<T> ListChildComponents<T>(string parentID) where T : ComponentBase, new()
      {
         var components =
            dbContext.ComponentTable.Where(cc => cc.Type == typeof(T).Name && cc.ParentID == parentID).Select(cc =>
               ComponentBase.CreateComponent<T>(cc.ComponentJSON) as T).ToArray().OrderBy(cc => cc.Extents?.ApproximateArea() ?? double.MaxValue);
         return components;
      }

      #endregion

      #region Updates

      /// <summary>
      /// This method is generally only used for administration purposes - for instance, setting up a basic test database of components.
      /// </summary>
      /// <typeparam name="T">The type being setting.</typeparam>
      /// <param name="components">An array of components to be set in the Component database.</param>
      /// <param name="comment">A freeform comment.</param>
      /// <param name="modifiedBy">The value to save in the AuthoredBy property.</param>
      public int SaveComponents<T>(T[] components, string comment, string modifiedBy) where T : ComponentBase, new()
      {
         var componentIDs = components.Select(cc => cc.ComponentID).ToArray();
         var updatees = dbContext.ComponentTable.Where(cc => cc.Type == typeof(T).Name && componentIDs.Contains(cc.ComponentID)).ToArray();
         // Only insert components that we are not updating.
         var inserts = components.Except(components.Where(c => updatees.Select(u => u.ComponentID).Contains(c.ComponentID)));

         foreach (var updatee in updatees)
         {
            var match = components.Last(cc => cc.ComponentID == updatee.ComponentID);
            updatee.Name = match.Name;
            updatee.ParentID = match.ParentID;
            updatee.ComponentJSON = match.AsJson;
            updatee.Scope = this.ComponentFilter?.ComponentScope ?? updatee.Scope;
            updatee.Status = this.ComponentFilter?.ComponentStatus ?? updatee.Status;
            updatee.ModifiedOn = dateTimeNow.Now;
            updatee.ModifiedBy = modifiedBy;
            updatee.Comment = comment;
         }

         if (inserts.Any())
         {
            var record = new List<Component>();
            foreach (var cc in inserts)
            {
               var dbComponent = new Component
               {
                  ComponentID = cc.ComponentID,
                  Type = cc.Type.ToString(),
                  ModifiedOn = dateTimeNow.Now,
                  Name = cc.Name,
                  Scope = this.ComponentFilter?.ComponentScope ?? ComponentScope.Global,
                  Status = this.ComponentFilter?.ComponentStatus ?? ComponentStatus.Released,
                  Comment = comment,
                  ModifiedBy = modifiedBy,
                  ParentID = cc.ParentID,
                  ComponentJSON = cc.AsJson
               };
               record.Add(dbComponent);
            }

            dbContext.ComponentTable.AddRange(record);
         }

         return dbContext.SaveChanges();
      }

      /// <summary>
      /// A utility used to create Alias data for an external COORD-compliant, but unaliased CSD (an optional field in its header).
      /// </summary>
      /// <param name="aliases">All aliasesto be set.</param>
      /// <param name="comment">An optional comment.</param>
      /// <param name="modifiedBy">The optional value to store in the ModifiedBy field.</param>
      public int SaveAliases(ComponentAlias[] aliases, string comment, string modifiedBy)
      {
         var uniqueOnly = aliases.GroupBy(aa => new { aa.ComponentType, aa.ComponentID, aa.AliasType, aa.AliasID }).Select(grouping => grouping.First()).
            ToArray();
         for (int i = 0; i < uniqueOnly.Length; i++)
         {
            var alias = uniqueOnly[i];
            // If this alias has the same keys as one in the store, then it either needs updating if the aliasName or aliasID have changed.
            var exists = dbContext.ComponentAliasTable.FirstOrDefault(aa =>
               aa.ComponentID == alias.ComponentID && aa.ComponentType == alias.ComponentType &&
               aa.AliasType == alias.AliasType && aa.AliasAuthority == alias.AliasAuthority);
            if (null != exists)
            {
               var changed = alias.AliasID != exists.AliasID || alias.AliasName != exists.AliasName;
               exists.AliasID = alias.AliasID ?? exists.AliasID;
               exists.AliasName = alias.AliasName ?? exists.AliasName;
               if (changed)
               {
                  exists.ModifiedOn = dateTimeNow.Now;
                  exists.ModifiedBy = modifiedBy;
                  exists.Comment = comment;
               }
            }
            else
            {
               alias.ModifiedOn = dateTimeNow.Now;
               alias.ModifiedBy = modifiedBy;
               alias.Comment = comment;
               dbContext.ComponentAliasTable.Add(alias);
            }
         }

         return dbContext.SaveChanges();
      }

      /// <summary>
      /// A utility used to create Area of Interest In the database. AreaOfInterest components are used for display, and to filter components
      /// based on location.
      /// </summary>
      /// <param name="aois">An array of areas of interest to update or insert into the database.</param>
      public int SaveAreasOfInterest(AreaOfInterest[] aois)
      {
         var areaIDs = aois.Select(cc => cc.AreaID).ToArray();
         var updatees = dbContext.AreaOfInterestTable.Where(aa => areaIDs.Contains(aa.AreaID)).ToArray();
         // Only insert components that we are not updating.
         var inserts = aois.Except(aois.Where(a => updatees.Select(u => u.AreaID).Contains(a.AreaID)));

         foreach (var updatee in updatees)
         {
            var match = aois.First(aa => aa.AreaID == updatee.AreaID);
            updatee.Name = match.Name;
            updatee.AreaID = match.AreaID;
            updatee.GMLPolygon = match.GMLPolygon;
         }

         dbContext.AreaOfInterestTable.AddRange(inserts);

         return dbContext.SaveChanges();
      }

      /// <summary>
      /// A utility used to save version information about the source database (a CSD in XML, or TDTD XML) into the store.
      /// </summary>
      /// <param name="versionInfo">The version information about a source CSD, as returned at runtime by the GetVersionInfo() method.</param>
      /// <param name="comment">An optional comment.</param>
      /// <param name="modifiedBy">The optional value to store in the ModifiedBy field.</param>
      /// <returns></returns>
      public bool SaveVersionInfo(VersionInfo versionInfo, string comment, string modifiedBy)
      {
         var exists = dbContext.DatabaseInfoTable.FirstOrDefault();
         if (null == exists)
         {
            versionInfo.ModifiedOn = dateTimeNow.Now;
            versionInfo.ModifiedBy = modifiedBy;
            versionInfo.Comment = comment;
            dbContext.DatabaseInfoTable.Add(versionInfo);
         }
         else
         {
            exists.Version = versionInfo.Version;
            exists.DatabaseVersion = versionInfo.DatabaseVersion;
            exists.ModifiedOn = dateTimeNow.Now;
            exists.ModifiedBy = modifiedBy;
            exists.Comment = comment;
         }

         return 1 == dbContext.SaveChanges();
      }

      #endregion

      #region Reading and Writing

      /// <summary>
      /// This is the standard way to load a database (CSD) into a new or existing COORD database.
      /// </summary>
      /// <param name="csdXmlStream">A stream of CSD XML to be loaded into the COORD database.</param>
      /// <param name="comment">An optional comment.</param>
      /// <param name="modifiedBy">The optional value to store in the ModifiedBy field.</param>
      public void UpdateFromCsdXml(Stream csdXmlStream, string comment, string modifiedBy)
      {
         ComponentFilter = new ComponentFilter
         {
            ComponentStatus = ComponentStatus.Added
         };

         using (var xmlReader = new CsdXmlReader())
         {
            xmlReader.ReadCSDDatabase(csdXmlStream);
            SaveVersionInfo(xmlReader.DBInfo, comment, modifiedBy);
            SaveComponents(xmlReader.Ellipsoids.ToArray(), comment, modifiedBy);
            SaveComponents(xmlReader.Geoids.ToArray(), comment, modifiedBy);
            SaveComponents(xmlReader.Datums.ToArray(), comment, modifiedBy);
            SaveComponents(xmlReader.DatumTransformations.ToArray(), comment, modifiedBy);
            SaveComponents(xmlReader.ZoneGroups.ToArray(), comment, modifiedBy);
            SaveComponents(xmlReader.Zones.ToArray(), comment, modifiedBy);
            SaveAliases(xmlReader.Aliases.ToArray(), comment, modifiedBy);

            // The following data is not to specification, but included to provide good .net client side
            // performance for filtered queries - like for what Zone works at a given location.
            PopulateGeoidExtents();
            PopulateDatumExtents();
            PopulateDatumTransformationExtents();
            PopulateZoneGroupExtents();
         }
      }

      public void UpdateFromTdtdXml(Stream tdtdXmlStream, string comment, string modifiedBy)
      {
         ComponentFilter = new ComponentFilter
         {
            ComponentStatus = ComponentStatus.Released
         };

         var nameIdMap = ListComponents<Ellipsoid>().ToDictionary(e => e.Name, e => e.ComponentID);
         using (var tdtdReader = new TdTdReader())
         {
            if (!tdtdReader.ReadDatabase(tdtdXmlStream, nameIdMap) || tdtdReader.Datums.Count == 0)
               throw new Exception("Reading XML database failed, error: " + tdtdReader.ErrorMessage);

            var dispModelDict = tdtdReader.DisplacementModels.ToDictionary(dm => dm.Name, dm => dm.ComponentID);
            foreach (var d in tdtdReader.Datums)
               if (d.displacementModelNames?.Any() ?? false)
                  d.DisplacementModelIDs = d.displacementModelNames.Select(n => dispModelDict[n.Trim()]).ToList();

            PopulateAreasOfInterest(tdtdReader.Datums);

            SaveComponents(tdtdReader.Datums.ToArray(), comment, modifiedBy);
            SaveComponents(tdtdReader.DisplacementModels.ToArray(), comment, modifiedBy);
            var uniqueRealizations = tdtdReader.Datums.Select(d => d.realization).Distinct().ToList();

            // Very tedious fix-up of wayward XML generated by Brimeto Business Center - used for non - identity datum transformation components.
            var correctedDTTransformations = new List<DatumTransformation>();

            foreach (var dt in tdtdReader.DatumTransformations.Where(dt => dt.Name != "Identity"))
            {
               var fromReal = GetRealization(uniqueRealizations, dt.sourceRealization);
               var toReal = GetRealization(uniqueRealizations, dt.targetRealization);

               if (fromReal != null && toReal != null)
               {
                  var targetRealPartner1 = tdtdReader.Datums.Where(d => d.realization == fromReal).
                     Select(d => d.ComponentID).ToList();
                  var targetRealPartner2 = tdtdReader.Datums.Where(d => d.realization == toReal).
                     Select(d => d.ComponentID).ToList();
                  var fullName = dt.ComponentID;
                  int n = 0;
                  foreach (var f in targetRealPartner1)
                  {
                     foreach (var t in targetRealPartner2)
                     { 
                        // If there was only one datum transformation in the source XML - nothing had to be created. But, for instance,
                        // for a datum which is not dynmamic, and its static transformation is to various different ITRF frames, it will
                        // need to be copied in place of the dynamic datums for each static datum.
                        var instance = (DatumTransformation)dt.Clone();
                        instance.ComponentID = Component.CreateCopyID(fullName, n++);
                        instance.FromDatumID = f;
                        instance.ToDatumID = t;
                        instance.ParentID = fullName;
                        correctedDTTransformations.Add(instance);
                     }
                  }
               }
            }

            SaveComponents(correctedDTTransformations.ToArray(), comment, modifiedBy);
            SaveAliases(tdtdReader.Aliases.ToArray(), comment, modifiedBy);
            PopulateDatumTransformationExtents();
         }
      }

      /// <summary>
      /// Load an area of interest from a tetctonic plate polygon GML file.
      /// </summary>
      /// <param name="plateGmlStream">Tectonic plate polygon file stream.</param>
      public void UpdateFromTectonicPlateGml(Stream plateGmlStream, string filename, string comment, string modifiedBy)
      {
         ComponentFilter = new ComponentFilter
         {
            ComponentStatus = ComponentStatus.Added
         };

         if (plateGmlStream == null || plateGmlStream.Length <= 0)
            return;

         var fileName = Path.GetFileName(filename);

         using (var reader = new StreamReader(plateGmlStream))
         {
            // The code below converts the plate polygon into the COORD CSD format used to maintain areas of interest.
            var aoi = new AreaOfInterest();
            plateGmlStream.Seek(0, SeekOrigin.Begin);
            using (var tReader = new TectonicPlateReader())
            {
               var plateComponent = tReader.ReadTectonicPlate(plateGmlStream);
               plateComponent.ComponentID = aoi.AreaID = plateComponent.Extents.AreaID;
               plateComponent.Extents.PolygonFileName = fileName;
               plateComponent.DisplayName = plateComponent.Name;
               plateComponent.FileName = fileName;
               aoi.Name = plateComponent.Extents.AreaName;
               aoi.GMLPolygon = tReader.ReadBoundingPolygon(plateGmlStream);
               SaveAreasOfInterest(new[] { aoi });
               SaveComponents(new[] { plateComponent }, comment, modifiedBy);
            }
         }
      }

      /// <summary>
      /// Returns true if there were no SQL exceptions (which happen for, for instance, primary key violations).
      /// </summary>
      /// <param name="aliasCsvStream"></param>
      /// <returns></returns>
      public bool UpdateFromAliasCsv(Stream aliasCsvStream, string comment, string modifiedBy)
      {
         ComponentFilter = null;

         try
         {
            using (var aliasReader = new AliasCsvReader(aliasCsvStream))
            {
               var cType = aliasReader.GetComponentType();
               var gids = dbContext.ComponentTable.Where(c => c.Type == cType.ToString()).Select(c=>c.ComponentID).ToList();
               var aliases = aliasReader.GetAliases(gids);
               if (null == aliases)
               {
                  return false;
               }

               SaveAliases(aliases.ToArray(), comment, modifiedBy);
            }

            return true;
         }
         catch (Exception ex)
         {
            Trace.WriteLine(ex.Message);
            return false;
         }
      }

      /// <summary>
      /// Save the contents of the COORD database (minus user attribution data) in a back-to-original-XML format.
      /// </summary>
      public XmlDocument DumpToCsdXml()
      {
         return new CsdXmlWriter().WriteXmlDatabase(this);
      }

      public XmlDocument DumpToTdtdXml()
      {
         return new TdTdWriter().WriteXmlDatabase(this);
      }

      public void DumpRFTIB(byte[] rftib)
      {
         RftibReader.DumpRFTIB(rftib);
      }

      public void DumpCSIB(byte[] csib)
      {
         new CsibReader().ReadCSIB(csib);
      }

      #endregion

      #endregion

      #region Private members

      private string GetRealization(List<string> realizations, string realization)
      {
         if (realization == "NAD83")
            realization = "NAD83(2011)";
         if (realization == "SIRGAS95")
            realization = "SIRGAS1995";
         if (realization == "SIRGAS-CON")
            realization = "SIR09P01";
         if (!realizations.Contains(realization))
         {
            Trace.WriteLine("Missing realization " + realization);
            return null;
         }
         return realization;
      }

      private void PopulateGeoidExtents()
      {
         if (string.IsNullOrEmpty(GeodataFilesPath))
            return;

         var geoidExtentsReader = new GeoidReader();
         var geoids = ListComponents<Geoid>().Where(cc => cc.Extents == null).ToList();
         var updatedGeoids = new List<Geoid>();
         foreach (var geoid in geoids)
         {
            var filePath = LocateFile(Path.GetFileName(geoid.GridFileName));
            if (File.Exists(filePath))
            {
               using (var fs = File.OpenRead(filePath))
                  geoid.Extents = geoidExtentsReader.GetExtents(fs);

               updatedGeoids.Add(geoid);
            }
         }

         if (updatedGeoids.Any())
            SaveComponents(updatedGeoids.ToArray(), null, null);
      }

      private void PopulateDatumExtents()
      {
         if (string.IsNullOrEmpty(GeodataFilesPath))
            return;

         var reader = new DatumExtentsReader(Directory.GetParent(GeodataFilesPath).FullName);
         var aliases = ListAliases<Datum>().ToList();
         var datums = ListComponents<Datum>().Where(cc => cc.Extents == null).ToList();
         var updated = TaskUtilities.DoTasks(1000, datums, (Datum d) =>
         {
            var epsgId = aliases.Where(aa =>
               aa.ComponentID == d.ComponentID && aa.AliasType == ComponentType.Datum.ToString() &&
               aa.AliasAuthority == Authority.EPSG.ToString()).Select(aa => aa.AliasID.Split(':').Last()).FirstOrDefault();
            if (!string.IsNullOrEmpty(epsgId))
            {
               d.Extents = reader.GetDatumExtents(epsgId);
            }

            return Task.FromResult(d);
         }).Where(item => item?.Extents != null).ToArray();

         if(updated.Any())
         {
            PopulateAreasOfInterest(updated);
            SaveComponents(updated.ToArray(), null, null);
         }
      }

      private void PopulateAreasOfInterest(IEnumerable<Datum> datums)
      {
         // Create an area of interest from each distinct polygon file referenced by the datum extents.
         if (!string.IsNullOrEmpty(GeodataFilesPath))
         {
            var dws = datums.Where(d => !string.IsNullOrEmpty(d.Extents?.PolygonFileName)).ToArray();
            var aois = new List<AreaOfInterest>();

            //Enumerate the datums by their polygon files - each of these is a different tectonic plate polygon file.
            foreach (var plateDatums in dws.GroupBy(gg => gg.Extents.PolygonFileName))
            {
               var filePath = LocateFile(plateDatums.Key);
               if (File.Exists(filePath))
               {
                  var gmlPolygon = File.ReadAllText(filePath);
                  var extents = plateDatums.First().Extents;
                  // The area is named by its source id, and only datums whose area was stored point at it.
                  foreach (var d in plateDatums)
                     d.Extents.AreaID = extents.SourceID;
                  aois.Add(new AreaOfInterest { Name = extents.AreaName, AreaID = extents.AreaID, GMLPolygon = gmlPolygon });
               }
            }

            SaveAreasOfInterest(aois.ToArray());
         }
      }

      private void PopulateDatumTransformationExtents()
      {
         if (string.IsNullOrEmpty(GeodataFilesPath))
            return;

         var transformations = ListComponents<DatumTransformation>().Where(cc => cc.Extents == null).ToList();
         var updated = new List<DatumTransformation>();
         foreach (var dt in transformations)
         {
            var from = GetComponent<Datum>(dt.FromDatumID);
            var to = GetComponent<Datum>(dt.ToDatumID);
            dt.Extents = from?.Extents == null || to?.Extents == null ? null : from.Extents.Intersection(to.Extents);
            if(dt.Extents != null)
               updated.Add(dt);
         }

         if(updated.Any())
            SaveComponents(updated.ToArray(), null, null);
      }

      private void PopulateZoneGroupExtents()
      {
         var updated = new List<ZoneGroup>();
         var zoneGroups = ListComponents<ZoneGroup>().Where(cc => cc.Extents == null).ToList();
         foreach (var z in zoneGroups)
         {
            z.Extents = new Extents
            {
               MinLon = double.MaxValue,
               MinLat = double.MaxValue,
               MaxLon = double.MinValue,
               MaxLat = double.MinValue
            };

            foreach (var child in ListChildComponents<Zone>(z.ComponentID))
            {
               if (child.Extents != null)
               {
                  z.Extents.MinLon = Math.Min(z.Extents.MinLon, child.Extents.MinLon);
                  z.Extents.MaxLon = Math.Max(z.Extents.MaxLon, child.Extents.MaxLon);
                  z.Extents.MinLat = Math.Min(z.Extents.MinLat, child.Extents.MinLat);
                  z.Extents.MaxLat = Math.Max(z.Extents.MaxLat, child.Extents.MaxLat);
               }
            }

            // A group none of whose zones has extents keeps none.
            if (z.Extents.MinLat <= z.Extents.MaxLat)
               updated.Add(z);
         }

         if (updated.Any())
            SaveComponents(updated.ToArray(), null, null);
      }

      private string LocateFile(string fileNameOrSearchPattern)
      {
         var matches = Directory.GetFiles(GeodataFilesPath, fileNameOrSearchPattern, SearchOption.AllDirectories);
         if (matches.Length == 0)
            matches = Directory.GetParent(GeodataFilesPath).GetFiles(fileNameOrSearchPattern, SearchOption.AllDirectories).Select(fi => fi.FullName).ToArray() ;
         if (matches.Length > 0)
            return matches.OrderBy(ff => ff).Last();
         return null;
      }

      #endregion
   }
}
