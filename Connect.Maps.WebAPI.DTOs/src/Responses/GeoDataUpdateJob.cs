/*
 * Plain data-transfer shapes for a data update job response, with no logic of their own;
 * GeoDataUpdateJob adds job fields to those inherited from GeoResource and nests arrays of
 * assignees, returned-job records and forms.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoReturnedDataUpdateJob
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public DateTime ReturnedUtc { get; set; }
    }

    public class GeoDataUpdateJobAssignee
    {
        public string Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class GeoDataUpdateJob : GeoResource
    {
        public Guid Uuid { get; set; }
        public string TodoId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public string Priority { get; set; }
        /// <summary>
        /// Nullable, so a job can have no due date.
        /// </summary>
        public DateTime? DueDate { get; set; }
        public double PercentageComplete { get; set; }
        public GeoDataUpdateForm[] Forms { get; set; }
        /// <summary>
        /// Nullable bool allows a third, unset state besides true and false.
        /// </summary>
        public bool? IsCompleted { get; set; }
        public string[] WorkspaceIds { get; set; }
        /// <summary>
        /// Typed as object, so any shape passes through untouched.
        /// </summary>
        public object Todo { get; set; }
        public GeoDataUpdateJobAssignee[] Assignees { get; set; }
        public GeoReturnedDataUpdateJob[] ReturnedJobs { get; set; }
    }
}
