using System;

namespace Connect.Maps.WebAPI.DTOs.Template.Rule
{
    /// <summary>
    /// Describes the target of a rule
    /// </summary>
    public class RuleTarget
    {
        /// <summary>
        /// Type of target
        /// </summary>
        public RuleTargetType Type { get; set; }

        /// <summary>
        /// UUID of the target
        /// </summary>
        public Guid TargetUuid { get; set; }

        /// <summary>
        /// Target action to take
        /// </summary>
        public RuleActionType Action { get; set; }
    }
}
