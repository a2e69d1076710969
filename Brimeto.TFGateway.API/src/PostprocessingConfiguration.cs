/*
 * Post-processing settings whose defaults come from property initializers; Json.NET builds the
 * object through its default constructor, so a field missing from the JSON keeps its default.
 */
namespace Brimeto.TFGateway.API
{
    public class PostprocessingConfiguration
    {
        public string Id
        {
            get; set;
        }

        public System.DateTime ModifiedTimestamp
        {
            get; set;
        }

        public ConfidenceLevel ConfidenceLevel
        {
            set; get;
        } = ConfidenceLevel.Use68Percent;

        public AccuracyWorkflow AccuracyWorkflow
        {
            set; get;
        } = AccuracyWorkflow.RealtimeOnly;

        public bool DoCloudPostprocessing
        {
            set; get;
        } = false;

        public bool PostProcessWhenTaskCompleted
        {
            set; get;
        } = false;

        /// <summary>
        /// Defaults to null rather than an empty array, so code reading it must handle null.
        /// </summary>
        public PreferredBaseStation[] PreferredBaseStations
        {
            set; get;
        } = null;

        public bool PreferTimelinessToAccuracy
        {
            set; get;
        } = true;

        public bool RecorrectRealtimePositions
        {
            set; get;
        } = true;

        /// <summary>
        /// For example, JSON without TimeZone reads as "UTC", and JSON without BaseStationDistance
        /// reads as 80.0.
        /// </summary>
        public string TimeZone
        {
            set; get;
        } = "UTC";

        public double BaseStationDistance
        {
            set; get;
        } = 80.0;

        public BaseStationCapabilities BaseStationCapabilities
        {
            set; get;
        } = BaseStationCapabilities.GPS;
    }
}
