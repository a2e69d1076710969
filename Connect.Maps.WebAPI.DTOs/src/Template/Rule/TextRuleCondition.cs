using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a condition involving a text field
    /// </summary>
    public class TextRuleCondition : RuleConditionBase
    {
        /// <summary>
        /// Operator of the condition
        /// </summary>
        public TextRuleConditionOperator Operator { get; set; }

        /// <summary>
        /// Comparison values
        /// </summary>
        public IEnumerable<string> ComparisonValues { get; set; }
    }
}
