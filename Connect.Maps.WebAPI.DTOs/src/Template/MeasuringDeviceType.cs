/*
 * One member with value 1; the default value 0 matches nothing.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum MeasuringDeviceType
    {
        BrimetoLaserRangeFinder = 1
    }
}
