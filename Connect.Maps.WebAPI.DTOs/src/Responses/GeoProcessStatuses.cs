/*
 * Response shapes for process status records: GeoProcessStatus holds type, status, source id,
 * user, description and UTC creation and last-modified times, and GeoProcessStatuses lists them
 * through the generic resource list base.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoProcessStatus : GeoResource
    {
        public string Type { get; set; }
        public string Status { get; set; }
        public string SourceId { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime LastModifiedUtc { get; set; }
        public string UserId { get; set; }
        public string Description { get; set; }
    }

    public class GeoProcessStatuses : GeoResourceList<GeoProcessStatus>
    {
    }
}
