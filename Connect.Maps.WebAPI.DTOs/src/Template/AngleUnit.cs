/*
 * Angle units numbered 1 to 3; the default value 0 matches none.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum AngleUnit
    {
        Radians = 1,
        Degrees = 2,
        Gons = 3
    }
}
