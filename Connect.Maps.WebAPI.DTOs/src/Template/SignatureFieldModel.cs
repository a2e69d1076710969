/*
 * Signature field that adds no properties; its constructor only sets Type to Signature.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class SignatureFieldModel : FieldModelBase
    {
        public SignatureFieldModel()
        {
            Type = FieldType.Signature;
        }
    }
}
