/*
 * Two zero-based members: AND is 0 and the default, OR is 1.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoBinaryOperatorType
    {
        AND,
        OR
    }
}
