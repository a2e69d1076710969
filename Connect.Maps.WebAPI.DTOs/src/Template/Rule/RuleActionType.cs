/*
 * EnableTarget is 1 and DisableTarget 2; 0 matches neither.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum RuleActionType
    {
        EnableTarget = 1,
        DisableTarget
    }
}
