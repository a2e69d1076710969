/*
 * Eight zero-based server kinds numbered 0 to 7 in declared order.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoExternalServerType
    {
        Connect,
        Pegasus,
        FeatureStore,
        Coordinates,
        Maps,
        EMS,
        SRS,
        Storage
    }
}
