/*
 * The state of a project.
 */
namespace Brimeto.TFGateway.API
{
    public enum ProjectStatus
    {
        Active
    }
}
