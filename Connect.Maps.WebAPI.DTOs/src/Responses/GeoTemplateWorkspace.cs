/*
 * Plain workspace template response with id, name and description only.
 */
namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoTemplateWorkspace
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
