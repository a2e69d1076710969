using System;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes the review line fields in a template.
    /// </summary>
    public class ReviewModel
    {
        /// <summary>
        /// The Uuid of the first review line field.
        /// </summary>
        public Guid? Line1FieldId { get; set; }

        /// <summary>
        /// The Uuid of the second review line field.
        /// </summary>
        public Guid? Line2FieldId { get; set; }

        /// <summary>
        /// The Uuid of the thumbnail review line field.
        /// </summary>
        public Guid? ThumbnailFieldId { get; set; }
    }
}
