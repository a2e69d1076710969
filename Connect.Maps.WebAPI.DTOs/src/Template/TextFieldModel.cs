/*
 * Text field with a length and a string default, with Type preset to Text.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class TextFieldModel : FieldModelBase
    {
        public TextFieldModel()
        {
            Type = FieldType.Text;
        }

        public int Length { get; set; }
        public string DefaultValue { get; set; }
    }
}
