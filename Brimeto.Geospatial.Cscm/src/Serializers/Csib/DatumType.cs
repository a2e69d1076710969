/*
 * Internal datum codes for CSIB serialization, with NULL_DCM as zero.
 */
namespace Brimeto.Geospatial.Cscm.Serializers.Csib
{
    internal enum DatumType
    {
        NULL_DCM	= 0,
        MOL_DCM		= 1,
        MR_DCM		= 2,
        SEV_DCM		= 3,
        GRID_DCM	= 4,
        CDG_DCM		= 5,
        RTCM_DCM	= 6
    }
}
