/*
 * Date operators counted up from IsAnswered at 1: IsEqualTo is 2 and IsLaterThan is 7.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum DateRuleConditionOperator
    {
        IsAnswered = 1,
        IsEqualTo,
        IsNotEqualTo,
        IsEarlierThanOrEqualTo,
        IsLaterThanOrEqualTo,
        IsEarlierThan,
        IsLaterThan
    }
}
