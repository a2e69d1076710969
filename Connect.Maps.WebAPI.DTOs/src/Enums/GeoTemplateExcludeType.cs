/*
 * Its member names are the only strings GeoTemplateExcludes accepts.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoTemplateExcludeType
    {
        NonDeletedTemplates,
        OlderVersions
    }
}
