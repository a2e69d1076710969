using System;
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a condition involving a date field
    /// </summary>
    public class DateRuleCondition : RuleConditionBase
    {
        /// <summary>
        /// Sub-conditions of the condition
        /// </summary>
        public IEnumerable<DateRuleSubCondition> SubConditions { get; set; }
    }

    /// <summary>
    /// Describes a sub-condition involving a date field
    /// </summary>
    public class DateRuleSubCondition
    {
        /// <summary>
        /// Connector with previous sub-condition
        /// </summary>
        public RuleConditionConnectingOperator ConnectingOperator { get; set; }

        /// <summary>
        /// Operator of the sub-condition
        /// </summary>
        public DateRuleConditionOperator Operator { get; set; }

        /// <summary>
        /// Date comparison value
        /// </summary>
        public DateTime? ComparisonValue { get; set; }

        /// <summary>
        /// Comparison days ago value
        /// </summary>
        public int? DaysAgoComparisonValue { get; set; }
    }
}
