/*
 * The kind of accuracy a GNSS construction requires; it has no named member, so a value travels
 * as its number.
 */
namespace Brimeto.TFGateway.API
{
    public enum AccuracyType
    {
    }
}
