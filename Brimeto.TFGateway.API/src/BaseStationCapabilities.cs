/*
 * The satellite systems a post-processing base station must support.
 */
namespace Brimeto.TFGateway.API
{
    public enum BaseStationCapabilities
    {
        GPS
    }
}
