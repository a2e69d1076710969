/*
 * Only Form, with value 0; it shares its name with GeoImageCategoryType.Form.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoPostImageCategoryType
    {
        Form
    }
}
