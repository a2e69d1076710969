/*
 * ImportedLayer is 1 and TemplateLayer is 2; 0 matches neither member.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoLayerType
    {
        ImportedLayer = 1,
        TemplateLayer = 2
    }
}
