using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a condition involving a number field
    /// </summary>
    public class NumberRuleCondition : RuleConditionBase
    {
        /// <summary>
        /// Sub-conditions of the condition
        /// </summary>
        public IEnumerable<NumberRuleSubCondition> SubConditions { get; set; }
    }

    /// <summary>
    /// Describes a condition involving a number field
    /// </summary>
    public class NumberRuleSubCondition
    {
        /// <summary>
        /// Connector with previous sub-condition
        /// </summary>
        public RuleConditionConnectingOperator ConnectingOperator { get; set; }

        /// <summary>
        /// Operator of the sub-condition
        /// </summary>
        public NumberRuleConditionOperator Operator { get; set; }

        /// <summary>
        /// Number comparison value
        /// </summary>
        public double? ComparisonValue { get; set; }
    }
}
