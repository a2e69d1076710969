/*
 * General is 1, Length 2 and Angle 3; the default value 0 matches none.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum NumberType
    {
        General = 1,
        Length,
        Angle
    }
}
