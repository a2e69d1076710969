using Newtonsoft.Json.Linq;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes a custom field
    /// </summary>
    public class CustomFieldModel : FieldModelBase
    {
        /// <summary>
        /// Constructor. Set type to FieldType.CustomField.
        /// </summary>
        public CustomFieldModel()
        {
            Type = FieldType.CustomField;
        }

        /// <summary>
        /// Custom field type
        /// </summary>
        public string CustomFieldType { get; set; }

        /// <summary>
        /// Custom properties
        /// </summary>
        public JObject CustomProperties { get; set; }
    }
}
