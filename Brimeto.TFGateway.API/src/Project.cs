/*
 * A project with its identity, description, bounds, coordinate system id, post-processing
 * settings, status and layers.
 */
namespace Brimeto.TFGateway.API
{
    public class Project
    {
        public string Id
        {
            set; get;
        }

        public string Name
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        public bool HasImage
        {
            set; get;
        }

        public string CoordinateSystemId
        {
            get; set;
        }

        public ProjectBounds Bounds
        {
            set; get;
        }

        public string TectonicPlate
        {
            set; get;
        }

        public PostprocessingConfiguration PostprocessingConfiguration
        {
            set; get;
        }

        /// <summary>
        /// Initialized defaults that a missing JSON field leaves in place. These two are separate
        /// from the same-named settings in PostprocessingConfiguration, and setting one copy does
        /// not change the other.
        /// </summary>
        public ConfidenceLevel ConfidenceLevel
        {
            set; get;
        }= ConfidenceLevel.Use68Percent;

        public AccuracyWorkflow AccuracyWorkflow
        {
            set; get;
        } = AccuracyWorkflow.RealtimeOnly;

        public ProjectStatus Status
        {
            set; get;
        } = ProjectStatus.Active;

        public Layer[] Layers
        {
            set; get;
        }

        /// <summary>
        /// Nullable, unlike PostprocessingConfiguration.ModifiedTimestamp, so an absent value reads
        /// as null.
        /// </summary>
        public System.DateTime? ModifiedTimestamp
        {
            set; get;
        }
    }
}
