/*
 * Stored form of a coordinate system component, holding its identity, type, name, parent link,
 * JSON body, status, scope and audit fields. The static helpers build and take apart IDs of the
 * form authority:code, and number copies of an ID.
 */
using System;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.StorageModel
{
    public class Component
    {

        /// <summary>
        /// Database ID
        /// </summary>
        public long ID { get; set; }

        /// <summary>
        /// Common component ID.  Always prefixed with an Authority, e.g.
        /// Proj_4.9:ComponentID
        /// </summary>
        public string ComponentID { get; set; }

        /// <summary>
        /// Component type.  Used by Entity Framework Core to discriminate subclasses.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Component name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// ComponentID of the parent component.
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// Component as JSON.
        /// </summary>
        public string ComponentJSON { get; set; }

        /// <summary>
        /// Status from open geospatial consortium.
        /// </summary>
        public ComponentStatus Status { get; set; }

        /// <summary>
        /// Scope (general or project level).
        /// </summary>
        public ComponentScope Scope { get; set; }

        /// <summary>
        /// Date/time component was last updated in the database.
        /// </summary>
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// User name (or other identifier) of the user or program who
        /// last modified the component.
        /// </summary>
        public string ModifiedBy { get; set; }

        /// <summary>
        /// A freeform comment about the component.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Joins the authority's string form and the internal ID with a colon, e.g. authority X and
        /// ID 123 give X:123.
        /// </summary>
        internal static string CreateID(Authority authority, string internalID)
        {
            return $"{authority}:{internalID}";
        }

        internal static string BaseID(string ID)
        {
            var ii = ID.IndexOf(':');
            // Needs at least one character before the colon and at least one after it, so no colon
            // (-1), a leading colon (0) or a trailing colon all throw. Only the first colon
            // splits, so A:B:C gives B:C.
            if (ii < 1 || ID.Length == ii + 1)
            {
                throw new Exception("Invalid ID");
            }
            return ID.Substring(ii + 1);
        }

        /// <summary>
        /// Copy 0 keeps the ID unchanged, while copy 2 of EPSG:4326 gives EPSG:4326_2.
        /// </summary>
        internal static string CreateCopyID(string originalID, int copy)
        {
            return (copy == 0) ? originalID : $"{originalID}_{copy}";
        }

    }
}
