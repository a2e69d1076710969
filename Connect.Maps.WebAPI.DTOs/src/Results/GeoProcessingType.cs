/*
 * Two zero-based processing kinds; FeatureProcessing is 0 and the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Results
{
    public enum GeoProcessingType
    {
        FeatureProcessing,
        BackgroundProcessing
    }
}
