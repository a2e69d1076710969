/*
 * Exclusion options for template publication lists, limited to GeoTemplatePublicationExcludeType
 * names.
 */
using Connect.Maps.WebAPI.DTOs.Enums;

namespace Connect.Maps.WebAPI.DTOs.Excludes
{
    public class GeoTemplatePublicationExcludes : GeoExcludesBase<GeoTemplatePublicationExcludeType>
    {
    }
}
