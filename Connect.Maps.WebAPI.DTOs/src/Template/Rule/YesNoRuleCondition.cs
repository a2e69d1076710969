using Newtonsoft.Json;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a condition involving a yes-no field
    /// </summary>
    public class YesNoRuleCondition : RuleConditionBase
    {
        /// <summary>
        /// Operator of the condition
        /// </summary>
        public YesNoRuleConditionOperator Operator { get; set; }
    }
}
