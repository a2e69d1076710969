/*
 * Eleven zero-based members numbered 0 to 10 in declared order.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoLogicalOperatorType
    {
        EQ,
        NE,
        LT,
        LE,
        GT,
        GE,
        CN,
        SW,
        EW,
        IN,
        NI
    }
}
