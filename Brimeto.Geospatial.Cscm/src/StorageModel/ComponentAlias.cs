/*
 * Stored alias that links a component ID to a name and ID it is known by under another authority
 * or format, with audit fields. AliasCode is derived on each read as the text after the last colon
 * of AliasID, e.g. 4326 from EPSG::4326. It is the whole value when there is no colon, and null
 * when AliasID is null.
 */
using System;
using System.Linq;

namespace Brimeto.Geospatial.Cscm.StorageModel
{
    public class ComponentAlias
    {
        /// <summary>
        /// Database ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Common component ID
        /// </summary>
        public string ComponentID { get; set; }

        /// <summary>
        /// Component type, used to verify valid alias
        /// </summary>
        public string ComponentType { get; set; }

        /// <summary>
        /// CRS Authority where alias was first defined
        /// </summary>
        public string AliasAuthority { get; set; }

        /// <summary>
        /// Alias type (WKT, EPSG, ProjCS, etc)
        /// </summary>
        public string AliasType { get; set; }

        /// <summary>
        /// Alias name (e.g. NAD83)
        /// </summary>
        public string AliasName { get; set; }

        /// <summary>
        /// Alias ID
        /// </summary>
        public string AliasID { get; set; }

        /// <summary>
        /// Date component was last modified in the database
        /// </summary>
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// User identification (defaults to Environment.UserName)
        /// </summary>
        public string ModifiedBy { get; set; }

        /// <summary>
        /// Freeform comments
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// The code portion of the alias ID, e.g. 4326 from EPSG:4326
        /// </summary>
        public string AliasCode => AliasID?.Split(':').LastOrDefault();
    }

}
