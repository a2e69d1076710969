using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a condition involving a choice field
    /// </summary>
    public class ChoiceRuleCondition : RuleConditionBase
    {
        /// <summary>
        /// The operator of the condition
        /// </summary>
        public ChoiceRuleConditionOperator Operator { get; set; }

        /// <summary>
        /// Comparison values against which to evaluate the condition.
        /// </summary>
        public IEnumerable<string> ComparisonValues { get; set; }

        /// <summary>
        /// Use this to block evaluation of the condition if self is not checked but other is.
        /// </summary>
        public bool CompareOther { get; set; }
    }
}
