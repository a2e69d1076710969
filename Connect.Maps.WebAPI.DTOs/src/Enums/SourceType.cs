/*
 * Numbered 1 to 6; None is 1, so the default value 0 is not None.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum SourceType
    {
        None = 1,
        Internet = 2,
        Serial = 3,
        Sbas = 4,
        BrimetoRTX = 5,
        SatelliteRTX = 6
    }
}
