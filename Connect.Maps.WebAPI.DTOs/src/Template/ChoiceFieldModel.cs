/*
 * Holds a choice field's allowed values and selection rules, with Type set to Choice when
 * constructed.
 */
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.Template
{

    public class ChoiceFieldModel : FieldModelBase
    {
        public ChoiceFieldModel()
        {
            Type = FieldType.Choice;
        }

        /// <summary>
        /// Stays null unless assigned, because the constructor does not create a list.
        /// </summary>
        public IList<ChoiceItem> Values { get; set; }
        public bool AllowMultiSelect { get; set; }
        public bool AllowNonDomainValues { get; set; }

        public int Length { get; set; }
    }
}
