/*
 * Holds a closed ring of vertices and answers whether a point lies inside it. Contains first
 * rejects points outside the ring's bounding box. PointIsContained then counts how many edges an
 * eastward ray from the point crosses, treating a point that sits on a vertex as a special case,
 * and an odd count means inside.
 */
using System.Collections.Generic;
using System.Linq;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Utils
{
    class SimplePolygon
    {
        public IList<LatLon> Coordinates { get; set; }

        /// <summary>
        /// Recomputed from Coordinates on every access, and LINQ Max and Min throw on an empty
        /// list.
        /// </summary>
        public Extents Extents => new Extents()
        {
            MaxLat = Coordinates.Max(cc => cc.Lat),
            MinLat = Coordinates.Min(cc => cc.Lat),
            MaxLon = Coordinates.Max(cc => cc.Lon),
            MinLon = Coordinates.Min(cc => cc.Lon)
        };

        /// <summary>
        /// Does this simple polygon contain the supplied point?
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public bool Contains(LatLon point)
        {
            // Cheap bounding-box rejection before the ray test. The bounds are inclusive, so a
            // point on the box edge still goes on to PointIsContained.
            var extents = Extents;
            if (point.Lon >= extents.MinLon && point.Lon <= extents.MaxLon &&
                        point.Lat >= extents.MinLat && point.Lat <= extents.MaxLat)
            {
                // Finally, do a ray tracing test 
                if (PointIsContained(point))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ray tracing algorithm that returns true only if the point is interior 
        /// to the AOI.  This method is only for intra-polygon calculations (i.e.
        /// won't detect crossing of the 180 deg longitude line).
        /// </summary>
        /// <param name="test"></param>
        /// <returns></returns>
        private bool PointIsContained(LatLon test)
        {
            // Count number of boundary lines that are crossed moving from low Latitude 
            // to high Latitude.  The number of lines crossed is the winding number, not
            // equal to 0 if test point is internal.
            int winding = 0;
            // Edges run from vertex ii to ii+1, so Count-1 edges cover the ring only when the last
            // vertex repeats the first. Example with (lon,lat) square
            // (0,0),(10,0),(10,10),(0,10),(0,0) and test point (5,5): only the edge at lon 10 is
            // crossed, giving winding 1, which is odd, so the point is inside.
            for (int ii = 0; ii < Coordinates.Count - 1; ii++)
            {
                // When the test point equals vertex ii, a crossing counts only if the neighbouring
                // vertices lie on opposite latitude sides. For ii 0 the previous neighbour is
                // Count-2, because Count-1 duplicates vertex 0.
                bool isCrossing = false;
                // Test for latitude of test point matching boundary vertex
                if (test.Lon == Coordinates[ii].Lon && test.Lat == Coordinates[ii].Lat)
                {
                    // Yea, this is likely not precise but ray tracing fails if coordinates align exactly!
                    isCrossing = (((ii == 0) ? Coordinates[Coordinates.Count - 2] : Coordinates[ii - 1]).Lat - Coordinates[ii].Lat)
                        * (Coordinates[ii + 1].Lat - Coordinates[ii].Lat) < 0;
                }
                else
                {
                    // Test for crossing line segment
                    isCrossing = this.TestIntersection(test, Coordinates[ii], Coordinates[ii + 1]);
                }

                if (isCrossing)
                {
                    winding++;
                }
            }
            // If winding number is even, inside must be false because ray starts outside.
            return !((winding / 2 * 2) == winding);
        }

        /// <summary>
        /// Test to see if there's an intersection between the ray drawn from the 
        /// test point and the line segment from point a to b.
        /// </summary>
        /// <param name="test"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private bool TestIntersection(LatLon test, LatLon a, LatLon b)
        {
            // Check that a and b are on opposite sides of test point
            if ((a.Lat > test.Lat) == (b.Lat > test.Lat))
            {
                // The edge lies wholly above or wholly below the ray. An endpoint exactly on the
                // test latitude counts as below, so a vertex the ring passes through is counted by
                // only one of its two edges.
                return false;
            }
            // Check for case where both points are to left of test longitude
            if (a.Lon < test.Lon && b.Lon < test.Lon)
            {
                // Both ends lie west of the point, so the eastward ray cannot meet the edge.
                return false;
            }
            // Find longitude value where AB crosses latitude of test point
            // If that crossing point is to the right of the test point, declare the crossing
            // Longitude of crossing point
            return a.Lon + (test.Lat - a.Lat) * (b.Lon - a.Lon) / (b.Lat - a.Lat) > test.Lon;
        }

    }
}
