/*
 * One NTRIP setting returned as a resource, with every field, from server and id to fee, bit rate,
 * NMEA and authentication, kept as a plain string.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoRealtimeCorrectionNtripSetting : GeoResource
    {
        /// <summary>
        /// The whole settings are kept as one string alongside the separate fields, and nothing
        /// here links the two.
        /// </summary>
        public string NtripServerSettings { get; set; }
        public string Server { get; set; }
        public string NtripId { get; set; }
        public string Country { get; set; }
        public string Carrier { get; set; }
        public string System { get; set; }
        public string Format { get; set; }
        public string Details { get; set; }
        public string Network { get; set; }
        public string Generator { get; set; }
        public string Solution { get; set; }
        public string Fee { get; set; }
        public string BitRate { get; set; }
        public string Misc { get; set; }
        public string NMEA { get; set; }
        public string Authentication { get; set; }
    }
}
