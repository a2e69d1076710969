/*
 * One row that records the storage manager's version string and the integer database version, with
 * audit fields for who changed it and when.
 */
using System;

namespace Brimeto.Geospatial.Cscm.StorageModel
{
    /// <summary>
    /// Version of storage manager's database
    /// </summary>
    public class VersionInfo
    {

        /// <summary>
        /// Row key only, with no version meaning of its own.
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// CRS storage manager version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// TGL database version
        /// </summary>
        public int DatabaseVersion { get; set; }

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
    }
}
