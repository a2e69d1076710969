/*
 * Response shapes for real-time correction sources and their NTRIP settings. GeoRealtimeCorrection
 * groups its fields by source kind, base and datum, internet server, serial port, then scope, and
 * uses enum types for the kinds and the parity. The two list classes wrap the setting and
 * correction types in the generic resource list base without adding members.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using Connect.Maps.WebAPI.DTOs.Enums;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoRealtimeCorrection : GeoResource
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime UpdatedUtc { get; set; }

        public SourceType SourceType1 { get; set; }
        public bool SourceType2IsSbas { get; set; }

        public BaseType BaseType { get; set; }
        public string CorrectionDatum { get; set; }
        /// <summary>
        /// Nullable, like InternetPort, so an absent value stays null rather than 0.
        /// </summary>
        public int? DatumSystemId { get; set; }
        public string DatumType { get; set; }

        public InternetServerType InternetServerType { get; set; }
        public string InternetUrl { get; set; }
        public int? InternetPort { get; set; }
        public string InternetUsername { get; set; }
        public string InternetPassword { get; set; }
        public string NtripSettingsString { get; set; }

        public string SerialPortComPort { get; set; }
        /// <summary>
        /// These serial values are non-nullable, so an unset one reads as 0.
        /// </summary>
        public int SerialPortBaudRate { get; set; }
        public int SerialPortDataBits { get; set; }
        public int SerialPortStopBits { get; set; }
        public SerialPortParity SerialPortParity { get; set; }

        public bool IsGlobal { get; set; }
        public string[] WorkspaceIds { get; set; }
    }

    public class GeoRealtimeCorrectionNtripSettings : GeoResourceList<GeoRealtimeCorrectionNtripSetting>
    {
    }

    public class GeoRealtimeCorrections : GeoResourceList<GeoRealtimeCorrection>
    {
    }
}
