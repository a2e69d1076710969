/*
 * Describes an export request: name and email, output format, a query selecting what to export, a
 * target spatial reference string and two flags.
 */
using Connect.Features.API;
using Connect.Maps.WebAPI.DTOs.Enums;
using System.ComponentModel.DataAnnotations;

namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoExport
    {
        /// <summary>
        /// Names over 60 characters fail annotation validation, while a null Name passes because
        /// MaxLength ignores null.
        /// </summary>
        [MaxLength(60, ErrorMessage = "Workspace name cannot be longer than 60 characters.")]
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public GeoExportFormat ExportFormat { get; set; }
        public Query Query { get; set; }
        public string ExportSRS { get; set; }
        public bool ImagesAsHyperlinks { get; set; }
        public bool MarkAsExported { get; set; }
    }
}
