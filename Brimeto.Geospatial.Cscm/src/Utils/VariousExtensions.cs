/*
 * Turns an area of interest's GML boundary into simple polygons that never span the 180° meridian,
 * for use with SimplePolygon's longitude-based tests. GetSplitBoundaries reads every ring and
 * walks its consecutive vertices. Wherever an edge jumps across the meridian, it cuts the ring and
 * inserts matching points at ±180 on each side. GetSplitPolygons then reassembles the open pieces
 * according to how many there are: one piece is kept, two are closed around a pole, and three or
 * five are regrouped into two or three closed rings.
 */
using System;
using System.Collections.Generic;
using Brimeto.Geospatial.Cscm.ObjectModel;

namespace Brimeto.Geospatial.Cscm.Utils
{
    static class VariousExtensions
    {
        /// <summary>
        /// Splits an AOI into one or more simple polygons whose coordinates are 
        /// guaranteed not to cross the 180 degree longitude line.  AOIs that do not
        /// cross the 180 degree line are returned unchanged.
        /// </summary>
        /// <param name="aoi"></param>
        /// <returns></returns>
        internal static IList<SimplePolygon> GetSplitPolygons(this StorageModel.AreaOfInterest aoi)
        {
            var results = new List<SimplePolygon>();
            foreach (var polygon in GetSplitBoundaries(aoi.GMLPolygon))
            {
                // The piece count is the number of crossings plus one, so four pieces (three
                // crossings) or more than five fall to the default branch and throw.
                switch (polygon.Count)
                {
                    case 1:
                        //No crossing of 180 degree
                        results.Add(new SimplePolygon() { Coordinates = polygon[0] });
                        break;
                    // One crossing leaves the ring as two open pieces, each ending on the
                    // meridian.
                    case 2:
                        // One crossing of 180 degrees.  Should be new polygons like this one.
                        // 179 175
                        // 176 177
                        int kk = (polygon[0][0].Lon == -180) ? 0 : 1;
                        // The closing corners sit at latitude ±91, beyond the pole, on the
                        // hemisphere of the ring's first vertex; e.g. a first vertex at latitude
                        // -60 gives -91. Before this, kk is 0 only when that first vertex lies
                        // exactly at -180, in which case piece 0 is taken first; otherwise piece 1
                        // leads.
                        // The corners go from the side of the meridian where the joined pieces
                        // end to the side where they start, so the ring does not cross itself.
                        double latStart = (polygon[0][0].Lat < 0) ? -91 : 91;
                        var cc = new List<LatLon>();
                        cc.AddRange(polygon[kk]);
                        cc.AddRange(polygon[1 - kk]);
                        double lonEnd = cc[cc.Count - 1].Lon;
                        cc.Add(new LatLon() { Lon = lonEnd, Lat = latStart });
                        cc.Add(new LatLon() { Lon = -lonEnd, Lat = latStart });
                        // Repeating the first vertex closes the ring, which PointIsContained
                        // relies on when it walks Count-1 edges.
                        cc.Add(cc[0]);
                        results.Add(new SimplePolygon() { Coordinates = cc });
                        break;
                    // With two crossings, piece 1 is the run on the far side of the meridian,
                    // starting and ending on it. Pieces 2 and 0 are one run cut at the ring's
                    // start vertex.
                    case 3:
                        // Two crossings of 180 degrees.  Should be new polygons like this one.
                        // 179 175
                        // 176 177
                        // 174 178
                        polygon[1].Add(polygon[1][0]);
                        // Piece 1 was closed on the previous line by repeating its first vertex,
                        // which changes the list built by GetSplitBoundaries.
                        results.Add(new SimplePolygon() { Coordinates = polygon[1] });
                        cc = new List<LatLon>();
                        // Piece 2 goes before piece 0 because the ring's closing run continues
                        // into its opening run.
                        cc.AddRange(polygon[2]);
                        cc.AddRange(polygon[0]);
                        cc.Add(cc[0]);
                        results.Add(new SimplePolygon() { Coordinates = cc });
                        break;
                    // Four crossings give five pieces. Piece 2 is the innermost run, pieces 4 and
                    // 0 rejoin across the ring's start vertex, and pieces 3 and 1 form the
                    // remaining run.
                    case 5:
                        // Four crossings of 180 degrees.  Should be new polygons like this one.
                        //183 179 175   
                        // 180 176 177
                        // 178 174 181
                        polygon[2].Add(polygon[2][0]);
                        results.Add(new SimplePolygon() { Coordinates = polygon[2] });
                        cc = new List<LatLon>();
                        cc.AddRange(polygon[4]);
                        cc.AddRange(polygon[0]);
                        cc.Add(cc[0]);
                        results.Add(new SimplePolygon() { Coordinates = cc });
                        cc = new List<LatLon>();
                        cc.AddRange(polygon[3]);
                        cc.AddRange(polygon[1]);
                        cc.Add(cc[0]);
                        results.Add(new SimplePolygon() { Coordinates = cc });
                        break;
                    default:
                        throw new Exception("Invalid number of segments");
                }
            }
            return results;
        }

        /// <summary>
        /// Split an AOI polygon into zero or more simpler polygons at the 180 degree 
        /// longitude line.  AOIs that do not cross this line are returned unchanged.
        /// An AOI that crosses this line has its longitudes reported as pairs separated
        /// by a difference of more than 180 degrees (equivilant to ±180 degrees)
        /// </summary>
        /// <param name="GMLPolygon"></param>
        /// <returns></returns>
        private static IList<IList<IList<LatLon>>> GetSplitBoundaries(string GMLPolygon)
        {
            // Holds one entry per ring read from the GML, and each entry is a list of open pieces
            // in ring order.
            var results = new List<IList<IList<LatLon>>>();
            // Split ring into segments
            foreach (var polygon in new GMLPolygonReader().Read(GMLPolygon))
            {
                var thisOne = new List<IList<LatLon>>();
                var thisSegment = new List<LatLon>();
                thisOne.Add(thisSegment);
                thisSegment.Add(polygon.Coordinates[0]);
                for (int ii = 1; ii < polygon.Coordinates.Count; ii++)
                {
                    double lon0 = polygon.Coordinates[ii - 1].Lon;
                    double lon1 = polygon.Coordinates[ii].Lon;
                    // An edge is a crossing only when its ends have opposite signs and the new
                    // longitude lies beyond ±170. For example, 179 to -179 qualifies, while 10 to
                    // -10 stays an ordinary edge; a longitude of exactly 0 makes the product 0, so
                    // it is never a crossing.
                    if (lon0 * lon1 < 0 && Math.Abs(lon1) > 170)
                    {
                        // This means line crosses date line
                        // Normalize longitudes to 0-360
                        if (lon0 < 0)
                        {
                            // Adding 360 to negatives puts both ends on one 0–360 scale, so the
                            // interpolation below runs over a continuous span.
                            lon0 += 360;
                        }
                        if (lon1 < 0)
                        {
                            lon1 += 360;
                        }
                        // Interpolates latitude linearly at longitude 180. With lon0 179, lat0 10
                        // and lon1 -179 (now 181), lat1 12, this gives 10 + 2·(180-179)/(181-179)
                        // = 11.
                        double lat = polygon.Coordinates[ii - 1].Lat +
                            (polygon.Coordinates[ii].Lat - polygon.Coordinates[ii - 1].Lat) * (180 - lon0) / (lon1 - lon0);
                        // Ends the current piece on the meridian at the previous vertex's side,
                        // e.g. +180 when coming from 179.
                        thisSegment.Add(new LatLon()
                        {
                            Lon = (polygon.Coordinates[ii - 1].Lon > 0) ? (+180) : (-180),
                            Lat = lat
                        });
                        // A new piece starts at the same latitude on the opposite side, so both
                        // cut points share that latitude, and goes on with the vertex past the cut.
                        thisSegment = new List<LatLon>();
                        thisOne.Add(thisSegment);
                        thisSegment.Add(new LatLon()
                        {
                            Lon = (polygon.Coordinates[ii].Lon > 0) ? (+180) : (-180),
                            Lat = lat
                        });
                        thisSegment.Add(polygon.Coordinates[ii]);
                    }
                    else
                    {
                        thisSegment.Add(polygon.Coordinates[ii]);
                    }
                }
                // Pieces are left open here, and GetSplitPolygons adds the closing vertices.
                results.Add(thisOne);
            }
            return results;
        }
    }
}
