/*
 * The state of a task.
 */
namespace Brimeto.TFGateway.API
{
    public enum TaskStatus
    {
        Active,
        Completed
    }
}
