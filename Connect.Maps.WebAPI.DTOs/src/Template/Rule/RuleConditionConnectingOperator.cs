/*
 * None is explicitly 0, so the default value is None.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum RuleConditionConnectingOperator
    {
        None = 0,
        And = 1,
        Or = 2
    }
}
