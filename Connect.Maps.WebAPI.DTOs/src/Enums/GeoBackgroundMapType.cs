/*
 * Six zero-based background map choices.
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
