/*
 * Image field with Type preset to Image and a flag for multiple images.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class ImageFieldModel: FieldModelBase
    {
        public ImageFieldModel()
        {
            Type = FieldType.Image;
        }
        public bool AllowMultipleImages { get; set; }
    }
}
