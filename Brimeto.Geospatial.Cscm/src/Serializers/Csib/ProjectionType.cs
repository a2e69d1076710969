/*
 * Internal projection codes for CSIB serialization, numbered 0 to 20. They are separate from
 * ObjectModel.ProjectionType, whose Unknown is -1 and whose values follow another order, so a cast
 * between them gives the wrong member.
 */
namespace Brimeto.Geospatial.Cscm.Serializers.Csib
{
    internal enum ProjectionType
    {
        NULL_PRJ	= 0,
        ALBERS_PRJ	= 1,
        CAS_PRJ		= 2,
        KROVAK_PRJ	= 3,
        LCC_PRJ		= 4,
        MERC_PRJ	= 5,
        NZMG_PRJ	= 6,
        OCC_PRJ		= 7,
        OM_PRJ		= 8,
        OS_PRJ		= 9,
        PLANE_PRJ	= 10,
        PS_PRJ		= 11,
        RDS_PRJ		= 12,
        SITE_PRJ	= 13,
        TM_PRJ		= 14,
        UKNG_PRJ	= 15,
        DNMRK_PRJ	= 16,
        HNGRY_PRJ	= 17,
        SD_PRJ		= 18,
        GRID_PRJ	= 19,
        SNAKE_PRJ	= 20
    }
}
