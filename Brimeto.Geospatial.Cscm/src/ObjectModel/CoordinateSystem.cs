/*
 * A coordinate system made of a zone, a datum and optionally a geoid. One that no row stores is
 * named by a composite ID, "TCID:" followed by the ComponentIDs of its zone, datum and geoid,
 * separated by '|' (e.g. TCID:Brimeto:20|Brimeto:1034|Brimeto:7); FromCompositeID reads one.
 */
namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Coordinate system structure
    /// </summary>
    public class CoordinateSystem : ComponentBase
    {
        const string CompositePrefix = "TCID:";

        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.CoordinateSystem;

        /// <summary>
        /// ComponentID of the zone.
        /// </summary>
        public string ZoneID { get; set; }

        /// <summary>
        /// ComponentID of the datum.
        /// </summary>
        public string DatumID { get; set; }

        /// <summary>
        /// ComponentID of the geoid, or null.
        /// </summary>
        public string GeoidID { get; set; }

        /// <summary>
        /// The coordinate system named by a composite ID, or null when the ID is not one.
        /// </summary>
        public static CoordinateSystem FromCompositeID(string compositeID)
        {
            if (compositeID == null || !compositeID.StartsWith(CompositePrefix))
                return null;
            var ids = compositeID.Substring(CompositePrefix.Length).Split('|');
            return new CoordinateSystem
            {
                ComponentID = compositeID,
                ZoneID = ids[0],
                DatumID = ids.Length > 1 ? ids[1] : null,
                GeoidID = ids.Length > 2 && ids[2].Length > 0 ? ids[2] : null
            };
        }
    }
}
