/*
 * Groups processing entries under one project id.
 */
namespace Connect.Maps.WebAPI.DTOs.Results
{
    public class GeoProcessingsContext
    {
        public string ProjectId { get; set; }
        public GeoProcessing[] Processings { get; set; }
    }
}
