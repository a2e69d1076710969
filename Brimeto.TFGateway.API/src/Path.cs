/*
 * A named, typed node linked to its Parent; Json.NET serializes the whole parent chain as nested
 * objects and by default throws on a reference loop.
 */
namespace Brimeto.TFGateway.API
{
    public class Path
    {
        public string Id
        {
            set; get;
        }

        public string Type
        {
            get; set;
        }

        public string Name
        {
            set; get;
        }

        public Path Parent
        {
            set; get;
        }
    }
}
