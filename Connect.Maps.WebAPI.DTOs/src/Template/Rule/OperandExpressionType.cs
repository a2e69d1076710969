/*
 * Answered is 1 and NotAnswered 2; the default value 0 matches neither.
 */
namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    public enum OperandExpressionType
    {
        Answered = 1,
        NotAnswered
    }
}
