/*
 * A task of a project: its name, description, status, the users it is assigned to and, when asked
 * for, the forms collected in it.
 */
using System.Collections.Generic;

namespace Brimeto.TFGateway.API
{
    public class Task
    {
        public string Id
        {
            set; get;
        }

        public string Name
        {
            set; get;
        }

        public string Description
        {
            set; get;
        }

        public TaskStatus Status
        {
            set; get;
        } = TaskStatus.Active;

        public TaskAssignee[] Assignees
        {
            set; get;
        }

        public List<Form> Forms
        {
            set; get;
        }
    }
}
