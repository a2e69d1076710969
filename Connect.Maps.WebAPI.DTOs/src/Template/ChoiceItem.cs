namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes a single choice within a choice field
    /// </summary>
    public class ChoiceItem
    {
        /// <summary>
        /// Choice text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Whether this choice is selected by default.
        /// </summary>
        public bool Default { get; set; }
    }
}
