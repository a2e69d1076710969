/*
 * Internal geoid codes for CSIB serialization, with NULL_GCM as zero.
 */
namespace Brimeto.Geospatial.Cscm.Serializers.Csib
{
    internal enum GeoidType
    {
        NULL_GCM	= 0,
        GRID_GCM	= 1,
        SITE_GCM	= 2,
        CONST_GCM	= 3,
    }
}
