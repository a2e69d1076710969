/*
 * One processing entry: an id and its processing type.
 */
namespace Connect.Maps.WebAPI.DTOs.Results
{
    public class GeoProcessing
    {
        public string Id { get; set; }
        public GeoProcessingType Type { get; set; }
    }
}
