/*
 * Placeholder until the CSIB issue lands: it writes the coordinate system information blob that
 * CsibReader reads. Until then it throws rather than return a made-up blob.
 */
using System;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Serializers
{
    internal static class CsibWriter
    {
        internal static sbyte[] WriteCSIB(object unused, Zone zone, Datum datum, DatumTransformation datumTransformation,
            Ellipsoid ellipsoid, Geoid geoid, LinearUnit? hunit, LinearUnit? vunit)
        {
            throw new NotImplementedException("CSIB writing is not implemented yet.");
        }
    }
}
