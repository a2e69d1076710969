/*
 * Six zero-based background map choices; the trailing comma changes nothing.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoBackgroundMapType
    {
        BrimetoStreet,
        BrimetoSatellite,
        OSM,
        GoogleStreet,
        GoogleSatellite,
        ALK,
    }
}
