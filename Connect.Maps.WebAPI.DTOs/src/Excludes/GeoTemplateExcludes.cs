/*
 * Exclusion options for template lists, limited to GeoTemplateExcludeType member names.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.Excludes
{
    public class GeoTemplateExcludes : GeoExcludesBase<GeoTemplateExcludeType>
    {
    }
}
