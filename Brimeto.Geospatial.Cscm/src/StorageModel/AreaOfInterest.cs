/*
 * One stored area of interest: a database key, an external area identifier, a name and GML
 * boundary text, which GetSplitPolygons parses and splits at the 180° meridian.
 */
namespace Brimeto.Geospatial.Cscm.StorageModel
{
    public class AreaOfInterest
    {
        /// <summary>
        /// Database ID (primary key)
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// TGL AreaID value
        /// </summary>
        public string AreaID { get; set; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Boundary expressed as GML
        /// </summary>
        public string GMLPolygon { get; set; }

    }
}
