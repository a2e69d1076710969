/*
 * Placeholder until the RFTIB issue lands: it dumps the blob that RftibWriter writes. Until then it
 * throws rather than report a blob it has not read.
 */
using System;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal static class RftibReader
    {
        internal static void DumpRFTIB(byte[] rftib)
        {
            throw new NotImplementedException("RFTIB dumping is not implemented yet.");
        }
    }
}
