/*
 * Token for one condition: a field name, a logical operator and an operand kept as a string.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.ExpressionTokens
{
    public class GeoConditionExpressionToken : GeoExpressionTokenBase
    {
        public string FieldName { get; set; }
        public GeoLogicalOperatorType Operator { get; set; }
        public string Operand { get; set; }
    }
}
