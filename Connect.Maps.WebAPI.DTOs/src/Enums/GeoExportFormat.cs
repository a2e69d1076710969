/*
 * Four zero-based export format names, CSV through OGCKML, numbered 0 to 3.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoExportFormat
    {
        CSV,
        FILEGDB,
        SHAPE,
        OGCKML
    }
}
