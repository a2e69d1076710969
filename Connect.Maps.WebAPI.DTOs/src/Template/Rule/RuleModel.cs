using System;
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes a rule.
    /// </summary>
    public class RuleModel
    {
        /// <summary>
        /// The rule UUID
        /// </summary>
        public Guid? Uuid { get; set; }

        /// <summary>
        /// Conditions of this rule
        /// </summary>
        public IEnumerable<RuleConditionBase> Conditions { get; set; }

        /// <summary>
        /// Targeted fields/groups of this rule
        /// </summary>
        public IEnumerable<RuleTarget> Targets { get; set; }
    }
}
