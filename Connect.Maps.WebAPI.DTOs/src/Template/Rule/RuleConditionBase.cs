using System;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes the base for a rule condition
    /// </summary>
    public class RuleConditionBase
    {

        /// <summary>
        /// Source field this condition is being applied to. 
        /// </summary>
        public Guid SourceUuid { get; set; }

        /// <summary>
        /// Type of the condition
        /// </summary>
        public RuleConditionType Type { get; set; }
    }
}
