/*
 * IsAnswered is 1, IsYes 2 and IsNo 3; the default value 0 matches none.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum YesNoRuleConditionOperator
    {
        IsAnswered = 1,
        IsYes,
        IsNo
    }
}
