/*
 * Odd is 1, Even 2 and None 3; the default value 0 matches no member.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum SerialPortParity
    {
        Odd = 1,
        Even = 2,
        None = 3
    }
}
