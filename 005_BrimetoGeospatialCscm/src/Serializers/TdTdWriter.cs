using System.Xml;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal class TdTdWriter
    {
        internal XmlDocument WriteXmlDatabase(IComponentService componentService)
        {

            return null;
        }
    }
}
