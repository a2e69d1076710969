/*
 * Two zero-based association rules; LayerAndExistingFeatures is 0 and the default.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoLayerAssociationRule
    {
        LayerAndExistingFeatures,
        LayerAndClonedFeatures
    }
}
