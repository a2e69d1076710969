/*
 * Which positions a project's accuracy workflow takes into account.
 */
namespace Brimeto.TFGateway.API
{
    public enum AccuracyWorkflow
    {
        RealtimeOnly
    }
}
