/*
 * A GNSS session recorded in a project, and in a task when it has one. The details are nullable,
 * so a session listed without them reads as null there.
 */
namespace Brimeto.TFGateway.API
{
    public class Session
    {
        public string Id
        {
            set; get;
        }

        public string ProjectId
        {
            set; get;
        }

        public string TaskId
        {
            set; get;
        }

        public System.DateTime? StartTimestampUtc
        {
            set; get;
        }

        public long? Size
        {
            set; get;
        }

        public bool? IsPostprocessable
        {
            set; get;
        }

        public bool? IsDownloaded
        {
            set; get;
        }
    }
}
