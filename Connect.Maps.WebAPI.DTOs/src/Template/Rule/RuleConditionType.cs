/*
 * Other 1 through Choice 6; Text is 2 here but 1 in FieldType.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum RuleConditionType
    {
        Other = 1,
        Text,
        Number,
        YesNo,
        Date,
        Choice
    }
}
