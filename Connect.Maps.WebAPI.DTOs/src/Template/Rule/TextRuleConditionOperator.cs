/*
 * IsAnswered is 1, IsEqualTo 2 and IsNotEqualTo 3; 0 matches none.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum TextRuleConditionOperator
    {
        IsAnswered = 1,
        IsEqualTo,
        IsNotEqualTo
    }
}
