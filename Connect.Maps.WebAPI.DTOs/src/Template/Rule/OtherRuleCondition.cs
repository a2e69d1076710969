namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a condition involving an auto field
    /// </summary>
    public class OtherRuleCondition : RuleConditionBase
    {
        /// <summary>
        /// The operator of the condition
        /// </summary>
        public OtherRuleConditionOperator Operator { get; set; }
    }
}
