/*
 * Export job resource: name, email address, status, zip link, export format and SRS string. Its
 * download expiry date is nullable and stays null when absent.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoExportJob : GeoResource
    {
        public string Name { get; set; }
        public string EmailAddress { get; set; }
        public GeoExportJobStatus Status { get; set; }
        public string ZipLink { get; set; }
        public GeoExportFormat ExportFormat { get; set; }
        public string ExportSRS { get; set; }
        public DateTime? DownloadExpireDate { get; set; }
    }
}
