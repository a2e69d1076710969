/*
 * Token that holds only a binary operator, linked backward through PreviousToken.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.ExpressionTokens
{
    public class GeoBinaryExpressionToken : GeoExpressionTokenBase
    {
        public GeoBinaryOperatorType Operator { get; set; }
    }
}
