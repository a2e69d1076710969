/*
 * Form field kinds counted up from Text at 1: Choice is 5 and Barcode is 11.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.Template
{
    public enum FieldType
    {
        Text = 1,
        Number,
        YesNo,
        Date,
        Choice,
        Image,
        Signature,
        PageHeader,
        Autofield,
        CustomField,
        Barcode
    }
}
