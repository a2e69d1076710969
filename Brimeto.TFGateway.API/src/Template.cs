/*
 * A versioned template: id, name, a Guid series id, an int version, an optional geometry type, a
 * colour, lists of project ids and the template model.
 */
using System;
using Newtonsoft.Json.Linq;

namespace Brimeto.TFGateway.API
{
    public class Template
    {
        public string Id
        {
            set; get;
        }

        public string Name
        {
            set; get;
        }

        public Guid SeriesId
        {
            set; get;
        }

        public int Version
        {
            set; get;
        }

        public GeometryType? GeometryType
        {
            set; get;
        }

        public string GeometryColorHexRGB
        {
            get; set;
        }

        public string[] IsPublishedInProjectIds
        {
            set; get;
        }

        public string[] IsLockedInProjectIds
        {
            set; get;
        }

        /// <summary>
        /// Kept as a Json.NET JObject, so no class checks the model's structure and it stays a raw
        /// JSON tree.
        /// </summary>
        public JObject TemplateModel
        {
            set; get;
        }
    }
}
