/*
 * A support file identified by its name, with its size as a long.
 */
namespace Brimeto.TFGateway.API
{
    public class SupportFile
    {
        public string Filename
        {
            get; set;
        }

        public long Size
        {
            set; get;
        }
    }
}
