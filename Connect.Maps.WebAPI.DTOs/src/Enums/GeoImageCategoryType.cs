/*
 * Two zero-based image categories: Form is 0 and Workspace is 1.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoImageCategoryType
    {
        Form,
        Workspace
    }
}
