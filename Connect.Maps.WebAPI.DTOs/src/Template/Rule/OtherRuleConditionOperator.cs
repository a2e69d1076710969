/*
 * Single member IsAnswered at 1; the default value 0 matches nothing.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum OtherRuleConditionOperator
    {
        IsAnswered = 1
    }
}
