/*
 * A group of zones (e.g. a country's projections); each Zone names it in ZoneGroupID and ParentID.
 */
namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Zone group structure
    /// </summary>
    public class ZoneGroup : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.ZoneGroup;
    }
}
