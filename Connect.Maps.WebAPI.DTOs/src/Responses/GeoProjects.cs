/*
 * Response shapes for projects: GeoProject holds name, description, root id, location, origin and
 * created and modified times, and GeoProjects lists them through the generic resource list base.
 */
using Connect.Maps.WebAPI.DTOs.Base;
using System;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoProject : GeoResource
    {
        public string Name { get; set; }
        public DateTime CreatedOn { get; set; }
        public DateTime ModifiedOn { get; set; }
        public string RootId { get; set; }
        public string Description { get; set; }
        public string Location { get; set; }
        public string Origin { get; set; }
    }

    public class GeoProjects : GeoResourceList<GeoProject>
    {
    }
}
