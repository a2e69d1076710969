using System;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes a group within a template.
    /// </summary>
    public class GroupModel
    {
        /// <summary>
        /// Unique group ID
        /// </summary>
        public Guid? Uuid { get; set; }

        /// <summary>
        /// Group name for display. 
        /// </summary>
        public string DisplayName { get; set; }
    }
}
