/*
 * Yes/no field with Type preset to YesNo; its nullable default allows leaving the default unset.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class YesNoFieldModel : FieldModelBase
    {
        public YesNoFieldModel()
        {
            Type = FieldType.YesNo;
        }

        public bool? DefaultValue { get; set; }
    }
}
