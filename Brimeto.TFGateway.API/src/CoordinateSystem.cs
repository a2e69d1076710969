/*
 * Describes a coordinate system by ids and names for its zone group, zone and geoid, plus two
 * reference frames, units and support files.
 */
namespace Brimeto.TFGateway.API
{
    public class CoordinateSystem
    {
        public string Id
        {
            set; get;
        }

        public string Name
        {
            set; get;
        }

        public string ZoneGroupName
        {
            set; get;
        }

        public string ZoneGroupId
        {
            set; get;
        }

        public string ZoneName
        {
            set; get;
        }

        public string ZoneId
        {
            set; get;
        }

        /// <summary>
        /// ReferenceFrame and StorageReferenceFrame are separate objects of the same type; setting
        /// one leaves the other unchanged.
        /// </summary>
        public ReferenceFrame ReferenceFrame
        {
            set; get;
        }

        public ReferenceFrame StorageReferenceFrame
        {
            set; get;
        }

        public string GeoidName
        {
            get; set;
        }

        public string GeoidId
        {
            set; get;
        }

        /// <summary>
        /// Held as a raw array of signed bytes.
        /// </summary>
        public sbyte[] Csib
        {
            set; get;
        }

        public AngularUnit AngularCoordinateUnits
        {
            set; get;
        }

        /// <summary>
        /// Horizontal coordinates and altitudes each carry their own linear unit, and angular
        /// coordinates have their own unit as well.
        /// </summary>
        public LinearUnit CoordinateUnits
        {
            set; get;
        }

        public LinearUnit AltitudeUnits
        {
            get; set;
        }

        public SupportFile[] SupportFiles
        {
            get; set;
        }
    }
}
