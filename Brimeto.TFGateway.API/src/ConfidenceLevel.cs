/*
 * The confidence level at which a project's accuracies are given.
 */
namespace Brimeto.TFGateway.API
{
    public enum ConfidenceLevel
    {
        Use68Percent
    }
}
