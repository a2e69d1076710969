/*
 * A latitude/longitude box in degrees, with the area of interest it comes from (AreaID, AreaName),
 * the identifier of its source (e.g. urn:ogc:def:area:EPSG::1262) and the name of its polygon file.
 * A box whose MinLon is greater than its MaxLon crosses the 180 degree meridian.
 */
using System;
using Newtonsoft.Json;

namespace Brimeto.Geospatial.Cscm.ObjectModel
{
    /// <summary>
    /// Geographic extents of a component.
    /// </summary>
    public class Extents
    {
        /// <summary>
        /// Southern bound in degrees.
        /// </summary>
        public double MinLat { get; set; }

        /// <summary>
        /// Northern bound in degrees.
        /// </summary>
        public double MaxLat { get; set; }

        /// <summary>
        /// Western bound in degrees.
        /// </summary>
        public double MinLon { get; set; }

        /// <summary>
        /// Eastern bound in degrees.
        /// </summary>
        public double MaxLon { get; set; }

        /// <summary>
        /// AreaID of the area of interest that bounds the component, if any.
        /// </summary>
        public string AreaID { get; set; }

        /// <summary>
        /// Name of the area.
        /// </summary>
        public string AreaName { get; set; }

        /// <summary>
        /// Identifier of the area at its source.
        /// </summary>
        public string SourceID { get; set; }

        /// <summary>
        /// File name (or search pattern) of the area's GML polygon file.
        /// </summary>
        public string PolygonFileName { get; set; }

        /// <summary>
        /// True when the box covers the whole earth.
        /// </summary>
        [JsonIgnore]
        public bool IsGlobal => MinLat <= -90 && MaxLat >= 90 && MinLon <= -180 && MaxLon >= 180;

        /// <summary>
        /// Does the box contain the point?
        /// </summary>
        public bool Contains(LatLon point)
        {
            if (point.Lat < MinLat || point.Lat > MaxLat)
                return false;
            return MinLon <= MaxLon ? point.Lon >= MinLon && point.Lon <= MaxLon : point.Lon >= MinLon || point.Lon <= MaxLon;
        }

        /// <summary>
        /// The box common to both, or null when they do not overlap.
        /// </summary>
        public Extents Intersection(Extents other)
        {
            double minLat = Math.Max(MinLat, other.MinLat), maxLat = Math.Min(MaxLat, other.MaxLat);
            if (minLat > maxLat)
                return null;
            // A box around the whole earth leaves the other's longitudes as they are; otherwise
            // longitudes are unwrapped past 180 and the other box is tried shifted by a turn each way.
            if (other.UnwrappedMaxLon - other.MinLon >= 360 || UnwrappedMaxLon - MinLon >= 360)
            {
                var lons = other.UnwrappedMaxLon - other.MinLon >= 360 ? this : other;
                return new Extents { MinLat = minLat, MaxLat = maxLat, MinLon = lons.MinLon, MaxLon = lons.MaxLon };
            }
            double min = MinLon, max = UnwrappedMaxLon;
            foreach (var shift in new[] { 0.0, 360.0, -360.0 })
            {
                double minLon = Math.Max(min, other.MinLon + shift), maxLon = Math.Min(max, other.UnwrappedMaxLon + shift);
                if (minLon <= maxLon)
                    return new Extents { MinLat = minLat, MaxLat = maxLat, MinLon = Wrap(minLon), MaxLon = Wrap(maxLon) };
            }
            return null;
        }

        /// <summary>
        /// Area of the box in square degrees, used to put the smallest first.
        /// </summary>
        public double ApproximateArea()
        {
            return (MaxLat - MinLat) * (UnwrappedMaxLon - MinLon);
        }

        double UnwrappedMaxLon => MaxLon < MinLon ? MaxLon + 360 : MaxLon;

        static double Wrap(double lon)
        {
            return lon > 180 ? lon - 360 : lon < -180 ? lon + 360 : lon;
        }
    }
}
