namespace Connect.Maps.WebAPI.DTOs.Template
{
    /// <summary>
    /// Describes a barcode field on the form definition
    /// </summary>
    public class BarcodeFieldModel : FieldModelBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public BarcodeFieldModel()
        {
            // Set type to be Barcode
            Type = FieldType.Barcode;
        }

        /// <summary>
        /// Obsolete. Barcode scanner is now variable length.
        /// </summary>
        public int Length { get; set; }
    }
}
