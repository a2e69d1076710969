/*
 * Numbered from 1, so the default value 0 matches no member.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum BaseType
    {
        SingleBase = 1,
        Vrs = 2,
        Auto = 3
    }
}
