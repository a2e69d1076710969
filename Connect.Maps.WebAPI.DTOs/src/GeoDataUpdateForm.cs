/*
 * Links one form Guid to a template series Guid and that form's update status, without any
 * behavior.
 */
using System;
using Connect.Maps.WebAPI.DTOs.Enums;
using Connect.Maps.WebAPI.DTOs.Responses;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoDataUpdateForm
    {
        public Guid FormId { get; set; }
        public Guid TemplateSeriesId { get; set; }
        public GeoDataUpdateStatus Status { get; set; }
    }
}
