/*
 * A user a task is assigned to, by user id and email.
 */
namespace Brimeto.TFGateway.API
{
    public class TaskAssignee
    {
        public string UserId
        {
            set; get;
        }

        public string Email
        {
            set; get;
        }
    }
}
