/*
 * Field is 1 and Group 2; the default value 0 matches neither.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum RuleTargetType
    {
        Field = 1,
        Group
    }
}
