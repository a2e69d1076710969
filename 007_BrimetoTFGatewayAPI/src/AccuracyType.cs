/*
 * The kind of accuracy a GNSS construction requires; no member is named by the files, so a value
 * travels as its number.
 */
namespace Brimeto.TFGateway.API
{
    public enum AccuracyType
    {
    }
}
