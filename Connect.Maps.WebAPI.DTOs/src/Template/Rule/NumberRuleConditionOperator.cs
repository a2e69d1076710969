/*
 * Number operators counted up from IsAnswered at 1: IsEqualTo is 2 and IsLessThan is 7.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum NumberRuleConditionOperator
    {
        IsAnswered = 1,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsLessThanOrEqualTo,
        IsGreaterThan,
        IsLessThan
    }
}
