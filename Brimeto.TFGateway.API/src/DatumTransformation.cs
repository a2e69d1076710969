/*
 * Names a transformation between two reference frames, with its payload in the Data string and the
 * files it depends on listed by name and size.
 */
namespace Brimeto.TFGateway.API
{
    public class DatumTransformation
    {
        public string Id
        {
            get; set;
        }

        public string Name
        {
            set; get;
        }

        public ReferenceFrame From
        {
            get; set;
        }

        public ReferenceFrame To
        {
            set; get;
        }

        public string Data
        {
            get; set;
        }

        public SupportFile[] SupportFiles
        {
            get; set;
        }
    }
}
