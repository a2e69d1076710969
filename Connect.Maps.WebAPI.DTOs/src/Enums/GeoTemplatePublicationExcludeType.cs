/*
 * Its member names are the only strings GeoTemplatePublicationExcludes accepts.
 */
namespace Connect.Maps.WebAPI.DTOs.Enums
{
    public enum GeoTemplatePublicationExcludeType
    {
        NonDeletedTemplatePublications,
        OlderTemplatePublications
    }
}
