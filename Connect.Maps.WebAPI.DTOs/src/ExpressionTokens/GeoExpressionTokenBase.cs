/*
 * Base for expression tokens, each optionally pointing back to its predecessor.
 */
namespace Connect.Maps.WebAPI.DTOs.ExpressionTokens
{
    public abstract class GeoExpressionTokenBase
    {
        public GeoExpressionTokenBase PreviousToken { get; set; }
    }
}
