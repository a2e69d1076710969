using System;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes a field model in a template
    /// </summary>
    public class FieldModelBase
    {
        /// <summary>
        /// Unique identifier
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        /// Name used for display
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Name used for JSON
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Type of this field
        /// </summary>
        public FieldType Type { get; set; }

        /// <summary>
        /// Index of this field on the template. Ordinal should start at 0.
        /// </summary>
        public int? Ordinal { get; set; }

        /// <summary>
        /// Group ID of the group the field is within.
        /// </summary>
        public Guid? GroupId { get; set; }

        /// <summary>
        /// Required flag - true implies that the user must provide a value for this field.
        /// </summary>
        public bool? Required { get; set; }

        /// <summary>
        /// ReadOnly flag - true implies that the user cannot alter the value of this field.
        /// This field must either be an Autofield, or have a RuleTarget of type Set or Clear. 
        /// </summary>
        public bool? ReadOnly { get; set; }

        /// <summary>
        /// Required flag - same as above, but only applied to forms when they have been updated.
        /// </summary>
        public bool? RequiredForUpdate { get; set; }

        /// <summary>
        /// ReadOnly flag - same as above, but only applied to forms when they have been updated.
        /// </summary>
        public bool? ReadOnlyForUpdate { get; set; }
    }
}
