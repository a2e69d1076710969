/*
 * Choice operators counted up from IsAnswered at 1, ending with IsHasNoneOf at 4.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum ChoiceRuleConditionOperator
    {
        IsAnswered = 1,
        ExactlyMatches,
        IsHasAnyOf,
        IsHasNoneOf
    }
}
