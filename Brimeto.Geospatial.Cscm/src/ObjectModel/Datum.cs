/*
 * Models a datum component: the IDs of its ellipsoid, fallback static transformation, correlative
 * and local frames and displacement models, plus a dynamic flag and an optional reference epoch.
 * WGS84 detection matches the component's own ID against a fixed pair. Equality compares only
 * type, ComponentID and ReferenceEpoch, and the operators route through Equals after handling
 * nulls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Datum structure
    /// </summary>
    public class Datum : ComponentBase
    {
        /// <inheritdoc/>
        public override ComponentType Type => ComponentType.Datum;

        /// <summary>
        /// Starts as null; the realization name read from a TDTD file.
        /// </summary>
        internal string realization = null;

        /// <summary>
        /// Has no initializer, so it stays null until assigned; the displacement model names read
        /// from a TDTD file.
        /// </summary>
        internal List<string> displacementModelNames;

        /// <summary>
        /// Unique ID of the Ellipsoid component.
        /// </summary>
        public String EllipsoidID { get; set; }

        /// <summary>
        /// Unique ID of the default static transformation to use if a dynamic
        /// transformation is not required or cannot be applied.
        /// This is given for Polar Sterographic systems.
        /// The optimal null value that needs to be used inorder to consider the IsDynamic value is -1
        /// </summary>
        public String DefaultStaticTransformationID { get; set; }

        /// <summary>
        /// Does the datum contain dynamic transformation information?
        /// "False" indicates the datum is fixed.  Forward and backward
        /// transformations should not include tectonic plate data if they
        /// have not been solved.
        /// </summary>
        public Boolean IsDynamic { get; set; }

        /// <summary>
      /// This will return true if it is one of the wgs84 datum ids
      /// </summary>
        public Boolean IsWGS84 => wgs84DatumIds.Contains(ComponentID); 

        /// <summary>
        /// Each instance gets its own array; IsWGS84 needs an exact, case-sensitive match, so a
        /// null or differently cased ComponentID yields false.
        /// </summary>
        private string[] wgs84DatumIds = new string[] { "Brimeto:1034", "Brimeto:4119" };

        /// <summary>
        /// Unique ID of the component for the coordinate
        /// system data which is either the same as the
        /// Local Reference Frame ComponentID or the underlying
        /// global datum of that realization
        /// </summary>
        public String CorrelativeDatumComponentID { get; set; }

        /// <summary>
        /// Unique ID of the component for the coordinate
        /// system data. In the case of a datum used directly in
        /// its global version, this Unique ID will be the same as
        /// its own ComponentID.
        /// </summary>
        /// <remarks>
        /// In the case of a datum used directly in
        /// its global version, this Unique ID will be itself
        /// also.
        /// </remarks>
        public String LocalReferenceFrameComponentID { get; set; }

        /// <summary>
        /// The time of the solution, typically given as a decimal date in the "Gregorian" calendar.
        /// For example June 26, 2013 would be 2013.482.
        /// </summary>
        public double? ReferenceEpoch { get; set; }

        /// <summary>
        /// The ComponentIDs of the dynamic displacement models.
        /// </summary>
        public List<string> DisplacementModelIDs { get; set; }

        /// <summary>
        /// Free form text, in this case citation information to associated with the datum
        /// </summary>
        public String OtherInfo { get; set; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            // A null or non-Datum argument fails the pattern. ReferenceEpoch uses lifted nullable
            // comparison: two nulls match, but 2013.482 against null does not, so two datums
            // sharing ComponentID "Brimeto:1034" differ if only one has an epoch.
            if (obj is Datum rhs
                && Type == rhs.Type
                && ComponentID == rhs.ComponentID
                && ReferenceEpoch == rhs.ReferenceEpoch)
            {
                return true;
            }
            return false;
        }

        /// <inheritdoc/>
        public static bool operator ==(Datum lhs, Datum rhs)
        {
            // Testing lhs first avoids calling Equals on null; a non-null lhs against a null rhs
            // reaches Equals, which returns false.
            if (lhs is null)
            {
                return rhs is null;
            }
            return lhs.Equals(rhs);
        }

        /// <inheritdoc/>
        public static bool operator !=(Datum lhs, Datum rhs)
        {
            // Defined through == so the two operators always agree.
            return !(lhs == rhs);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Combines the fields that Equals compares, so equal datums share a hash code.
            var hash = new HashCode();
            hash.Add(Type);
            hash.Add(ComponentID);
            hash.Add(ReferenceEpoch);
            return hash.ToHashCode();
        }

    }
}
