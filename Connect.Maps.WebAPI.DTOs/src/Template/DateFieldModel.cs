/*
 * Describes a date field's optional bounds and default value, with Type preset to Date when
 * constructed.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class DateFieldModel : FieldModelBase
    {
        public DateFieldModel()
        {
            Type = FieldType.Date;
        }

        /// <summary>
        /// A null value leaves that side of the range open.
        /// </summary>
        public DateTime? Minimum { get; set; }
        public DateTime? Maximum { get; set; }
        public DateTime? DefaultValue { get; set; }
        public bool UseCurrentDate { get; set; }
    }
}
