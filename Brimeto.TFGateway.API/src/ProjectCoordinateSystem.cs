/*
 * A datum epoch, system id and name, defaulting to null, 0 and null.
 */
namespace Brimeto.TFGateway.API
{
    public class ProjectCoordinateSystem
    {
        public double? DatumEpoch
        {
            set; get;
        } = null;

        public int DatumSystemId
        {
            set; get;
        } = 0;

        public string DatumName
        {
            set; get;
        } = null;
    }
}
