/*
 * Resource that adds a single project id to the base resource.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoImageProjectLink : GeoResource
    {
        public string ProjectId { get; set; }
    }
}
