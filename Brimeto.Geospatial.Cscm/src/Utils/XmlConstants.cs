/*
 * Keeps the reserved xmlns namespace URI as a shared internal constant.
 */
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Utils
{
    class XmlConstants
    {
        internal const string XmlnsNamespace = "http://www.w3.org/2000/xmlns/";
    }
}
