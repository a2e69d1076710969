using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm
{
    /// <summary>
    /// Defines a API for component storage.
    /// </summary>
    public interface IComponentService
    {
        /// <summary>
        /// Gets or sets the component filter.
        /// </summary>
        ComponentFilter ComponentFilter { get; set; }

        /// <summary>
        /// Gets the path to the geodata files
        /// </summary>
        string GeodataFilesPath { get; set; }

        /// <summary>
        /// List all the compnents, optionally filtering by a string match.
        /// </summary>
        /// <typeparam name="T">The component type being queried</typeparam>
        /// <param name="textMatch">The string to filter on (optional). Default returns all.</param>
        /// <returns>Enumeration of all components.</returns>
        IEnumerable<T> ListComponents<T>(string textMatch = null) where T : ComponentBase, new();

        /// <summary>
        /// List all the child components of a parent.
        /// </summary>
        /// <typeparam name="T">Parent component type</typeparam>
        /// <param name="parentID">Parent component ID</param>
        /// <returns>Enumeration of child components</returns>
        IEnumerable<T> ListChildComponents<T>(string parentID) where T : ComponentBase, new();

        /// <summary>
        /// List all the aliases associated with components of the provided type.
        /// </summary>
        /// <typeparam name="Component">Type of component.</typeparam>
        /// <param name="aliasAuthority">Authority for the alias code (optional).</param>
        /// <param name="aliasType">Type of alias (optional).</param>
        /// <param name="componentId">Brimeto component id to filter by.</param>
        /// <returns>Enumeration of aliases.</returns>
        IEnumerable<StorageModel.ComponentAlias> ListAliases<Component>(Authority? aliasAuthority = null, string aliasType = null, string componentId = null) where Component : ComponentBase, new();

        /// <summary>
        /// List all areas of interest, optionally filtering by a string match.
        /// </summary>
        /// <param name="textMatch">The string to filter on (optional). Default returns all.</param>
        /// <returns>Enumeration of areas of interest.</returns>
        IEnumerable<StorageModel.AreaOfInterest> ListAreasOfInterest(string textMatch = null);
        /// <summary>
        /// List the areas of interest with the areaIDs
        /// </summary>
        /// <param name="areaIDs">The areas to query</param>
        /// <returns>The areas of interest with the matching StorageModel</returns>
        IEnumerable<StorageModel.AreaOfInterest> ListAreasOfInterest(IEnumerable<string> areaIDs);
        /// <summary>
        /// Retrieves a component instance with the specified Brimeto ID.
        /// </summary>
        /// <typeparam name="T">Type of component</typeparam>
        /// <param name="componentID">Brimeto ID for the component.</param>
        /// <returns>Component or null.</returns>
        T GetComponent<T>(string componentID) where T : ComponentBase, new();
        /// <summary>
        /// Retrieves a single instance of a component associated with the authority provided.
        /// </summary>
        /// <typeparam name="T">Type of component</typeparam>
        /// <param name="aliasNameOrCode">Alias name or code of the component.</param>
        /// <param name="aliasAuthority">Authority to filter by (optional)</param>
        /// <param name="aliasType">Component type to filter by (optional)</param>
        /// <returns>Component or null.</returns>
        T GetComponentByAlias<T>(string aliasNameOrCode, Authority? aliasAuthority = null, ComponentType? aliasType = null) where T : ComponentBase, new();

        /// <summary>
        /// Retrieves a single instance of a ComponentAlias.
        /// </summary>
        /// <param name="aliasID">ID for the ComponentAlias to retrieve.</param>
        /// <returns>ComponentAlias or null.</returns>
        StorageModel.ComponentAlias GetAlias(string aliasID);
        /// <summary>
        /// Retrieves a single instance of a component associated with the authority provided.
        /// </summary>
        /// <typeparam name="T">Type of component.</typeparam>
        /// <param name="aliasAuthority">Authority for the alias code.</param>
        /// <param name="componentID">Component Id.</param>
        /// <returns>ComponentAlias or null.</returns>
        StorageModel.ComponentAlias GetAlias<T>(Authority aliasAuthority, string componentID) where T : ComponentBase, new();

        /// <summary>
        /// Retrieves a single instance of a AreaOfInterest.
        /// </summary>
        /// <param name="areaID">ID for the AreaOfInterest to retrieve.</param>
        /// <returns>AreaOfInterest or null.</returns>
        StorageModel.AreaOfInterest GetAreaOfInterest(string areaID);

        StorageModel.VersionInfo GetVersionInfo();

        /// <summary>
        /// Returns a list of supporting files for the associated component and ID.
        /// </summary>
        /// <typeparam name="T">Type of component</typeparam>
        /// <param name="componentID">ID of the component</param>
        /// <returns>IEnumerable of filenames</returns>
        IEnumerable<string> ListFiles<T>(string componentID) where T : ComponentBase, new();

        /// <summary>
        /// Returns all aliases associated with a component type and ID
        /// </summary>
        /// <param name="componentType">Type of component</param>
        /// <param name="componentID">Id of component</param>
        /// <returns>IEnumberable of ComponentAlias</returns>
        IEnumerable<StorageModel.ComponentAlias> ListAliases(ComponentType componentType, string componentID);

        /// <summary>
        /// Finds a file in the geodata directory tree and returns its size.
        /// </summary>
        /// <param name="fileName">Filename and path relative to the geodata directory</param>
        /// <returns>Size of the file</returns>
        long GetFileSize(string fileName);

        // Generators

        /// <summary>
        /// Serializes the component tree to a Binary coordinate system info buffer (CSIB).
        /// </summary>
        sbyte[] GetCSIB(string zoneComponentID, string datumComponentID, string geoidComponentID, LinearUnit? hunit = null, LinearUnit? vunit = null, string datumTransformationComponentID = null);

        sbyte[] GetRFTIB(string datumFromID, string datumToID);
        // Import APIs

        /// <summary>
        /// Saves and/or updates components in the component service.
        /// </summary>
        /// <param name="components">The components to save</param>
        /// <param name="comment">Comment about the save</param>
        /// <param name="modifiedBy">User saving the component</param>
        /// <returns>The number of components updated</returns>
        int SaveComponents<T>(T[] components, string comment = null, string modifiedBy = null) where T : Brimeto.Geospatial.Cscm.ObjectModel.ComponentBase, new();
        /// <summary>
        /// Saves and/or updates the provided component aliases to the component service
        /// </summary>
        /// <param name="alias">The aliases to save</param>
        /// <param name="comment">Comment about the save</param>
        /// <param name="modifiedBy">User saving the component</param>
        /// <returns>The number of aliases updated</returns>
        int SaveAliases(StorageModel.ComponentAlias[] alias, string comment = null, string modifiedBy = null);
        /// <summary>
        /// Saves and/or updates the provided area of interests to the component service
        /// </summary>
        /// <param name="aois">The area of interests to save</param>
        /// <returns>The number of areas of interest saved</returns>
        int SaveAreasOfInterest(StorageModel.AreaOfInterest[] aois);


        bool SaveVersionInfo(StorageModel.VersionInfo versionInfo, string comment = null, string modifiedBy = null);
        /// <summary>
        /// Updates the database with the CSDXML.
        /// </summary>
        /// <param name="csdXmlStream">Stream buffer for the XML</param>
        /// <param name="comment">Comment about the save</param>
        /// <param name="modifiedBy">User saving the component</param>
        void UpdateFromCsdXml(Stream csdXmlStream, string comment = null, string modifiedBy = null);
        /// <summary>
        /// Updates the database with th TDTDXML
        /// </summary>
        /// <param name="tdtdXmlStream">Stream buffer for the XML</param>
        /// <param name="comment">Comment about the save</param>
        /// <param name="modifiedBy">User saving the component</param>
        void UpdateFromTdtdXml(Stream tdtdXmlStream, string comment = null, string modifiedBy = null);
        /// <summary>
        /// Updates the database with the tectonic plate GML
        /// </summary>
        /// <param name="plateGmlStream">Stream buffer for the GML</param>
        /// <param name="filename">The associated filename for the plate GML</param>
        /// <param name="comment">Comment about the save</param>
        /// <param name="modifiedBy">User saving the component</param>
        void UpdateFromTectonicPlateGml(Stream plateGmlStream, string filename, string comment = null, string modifiedBy = null);
        /// <summary>
        /// Updates the database with the alias csv
        /// </summary>
        /// <param name="aliasCsvStream">Stream buffer for the CSV</param>
        /// <param name="comment">Comment about the save</param>
        /// <param name="modifiedBy">User saving the component</param>
        bool UpdateFromAliasCsv(Stream aliasCsvStream, string comment = null, string modifiedBy = null);

        // Exporter

        /// <summary>
        /// Returns all the components and tectonic plates in the database in CSDXML form.
        /// </summary>
        /// <returns>CSDXML XML doc or null is an error occured</returns>
        XmlDocument DumpToCsdXml();
        /// <summary>
        /// Returns all the displacement models in the database in TDTDXML form.
        /// </summary>
        /// <returns>TDTDXML XML doc or null is an error occured</returns>
        XmlDocument DumpToTdtdXml();
        /// <summary>
        /// Writes the RFTIB to filesystem.
        /// </summary>
        void DumpRFTIB(byte[] rftib);
        /// <summary>
        /// Writes the CSIB to the file system.
        /// </summary>
        /// <param name="csib">The Csib Byte array</param>
        void DumpCSIB(byte[] csib);
    }
}
