/*
 * Construction subtype that Construction.Create returns for the Gnss and Control types, carrying
 * start and end times and an accuracy requirement.
 */
namespace Brimeto.TFGateway.API
{
    public class GNSSConstruction : Construction
    {
        public double StartTime
        {
            set; get;
        }

        public double EndTime
        {
            set;
            get;
        }

        /// <summary>
        /// Nullable, so an absent requirement stays null rather than reading as 0.
        /// </summary>
        public double? RequiredAccuracy
        {
            set; get;
        }

        public AccuracyType AccuracyType
        {
            set; get;
        }
    }
}
