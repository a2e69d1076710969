/*
 * Numbered 1 to 3, so 0 matches no member.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum InternetServerType
    {
        Direct = 1,
        Ntrip = 2,
        Rtx = 3,
    }
}
