/*
 * Response shapes recording a returned job, with project, user, data update job id and UTC return
 * time, plus their generic list.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoReturnedJob : GeoResource
    {
        public string ProjectId { get; set; }
        public string UserId { get; set; }
        public string DataUpdateJobId { get; set; }
        public DateTime ReturnedUtc { get; set; }
    }

    public class GeoReturnedJobs : GeoResourceList<GeoReturnedJob>
    {
    }
}
