/*
 * Exclusion options for data-update job lists, limited to GeoDataUpdateExcludeType member names.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.Excludes
{
    public class GeoDataUpdateExcludes : GeoExcludesBase<GeoDataUpdateExcludeType>
    {
    }
}
