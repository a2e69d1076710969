/*
 * A link made of href, relation and action, whose equality ignores case on all three parts.
 */
using System;

namespace Connect.Maps.WebAPI.DTOs.Base
{
    public class GeoLink
    {
        public string HRef { get; set; }
        public string Rel { get; set; }
        public string Action { get; set; }

        public override bool Equals(object obj)
        {
            // The exact type check means a subclass instance never equals a plain GeoLink.
            if (obj == null || GetType() != obj.GetType())
                return false;

            var other = (GeoLink) obj;

            return
                HRef.Equals(other.HRef, StringComparison.InvariantCultureIgnoreCase) &&
                Rel.Equals(other.Rel, StringComparison.InvariantCultureIgnoreCase) &&
                Action.Equals(other.Action, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            // Upper-casing each part before hashing makes "Self" and "self" hash alike, and XOR
            // combines the three hashes. A null part throws NullReferenceException here.
            return
                HRef.ToUpper().GetHashCode() ^
                Rel.ToUpper().GetHashCode() ^
                Action.ToUpper().GetHashCode();
        }
    }
}
