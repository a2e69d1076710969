/*
 * A layer that names its template, a hex colour string and the ids of the projects that use it or
 * lock it.
 */
namespace Brimeto.TFGateway.API
{
    public class Layer
    {
        public string Id
        {
            set; get;
        }

        public string Name
        {
            set; get;
        }

        /// <summary>
        /// The template carries its own GeometryColorHexRGB; the two colour strings are separate
        /// properties.
        /// </summary>
        public Template Template
        {
            set; get;
        }

        public string GeometryColorHexRGB
        {
            get; set;
        }

        public string[] IsUsedInProjectIds
        {
            set; get;
        }

        public string[] IsLockedInProjectIds
        {
            set; get;
        }
    }
}
