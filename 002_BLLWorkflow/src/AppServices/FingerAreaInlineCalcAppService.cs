using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Models;

namespace BLL.Workflow.AppServices
{
    /// <summary>
    /// x holds longitude and y latitude in degrees.
    /// </summary>
    public class Point
    {
        public double x;
        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Point CreatePointFromLongitudeAndLatitude(double longitude, double latitude)
        {
            return new Point(longitude, latitude);
        }
    }

    /// <summary>
    /// Reference: https://www.geeksforgeeks.org/check-if-given-point-lies-inside-a-polygon/
    /// </summary>
    public class GeoLocation
    {
        // Given three colinear points p, q, r, the function checks if 
        // point q lies on line segment 'pr' 
        static bool OnSegment(Point p, Point q, Point r)
        {
            // Only a bounding-box test; it is correct just when the three points are already known
            // to be colinear.
            if (q.x <= Math.Max(p.x, r.x) && q.x >= Math.Min(p.x, r.x) &&
                q.y <= Math.Max(p.y, r.y) && q.y >= Math.Min(p.y, r.y))
                return true;

            return false;
        }

        // To find orientation of ordered triplet (p, q, r). 
        // The function returns following values 
        // 0 --> p, q and r are colinear 
        // 1 --> Clockwise 
        // 2 --> Counterclockwise 
        static int Orientation(Point p, Point q, Point r)
        {
            // See https://www.geeksforgeeks.org/orientation-3-ordered-points/ 
            // for details of below formula. 
            double val = (q.y - p.y) * (r.x - q.x) - (q.x - p.x) * (r.y - q.y);

            // Exact equality on doubles, so nearly colinear points are treated as turning.
            if (val == 0) return 0;  // colinear 

            return (val > 0) ? 1 : 2; // clock or counterclock wise 
        }

        // The function that returns true if line segment 'p1q1' 
        // and 'p2q2' intersect. 
        static bool DoIntersect(Point polygonPoint, Point nextPolygonPoint, Point p, Point xtr)
        {
            // Find the four orientations needed for general and 
            // special cases 
            int o1 = Orientation(polygonPoint, nextPolygonPoint, p);
            // Each segment's endpoints must fall on opposite sides of the other segment for a
            // general crossing.
            int o2 = Orientation(polygonPoint, nextPolygonPoint, xtr);
            int o3 = Orientation(p, xtr, polygonPoint);
            int o4 = Orientation(p, xtr, nextPolygonPoint);

            // General case 
            if (o1 != o2 && o3 != o4)
                return true;

            // Special Cases 
            // polygonPoint, nextPolygonPoint and p are colinear and p lies on segment p1q1 
            if (o1 == 0 && OnSegment(polygonPoint, p, nextPolygonPoint)) return true;

            // polygonPoint, nextPolygonPoint and xtr are colinear and xtr lies on segment p1q1 
            if (o2 == 0 && OnSegment(polygonPoint, xtr, nextPolygonPoint)) return true;

            // p, xtr and polygonPoint are colinear and polygonPoint lies on segment p2q2 
            if (o3 == 0 && OnSegment(p, polygonPoint, xtr)) return true;

            // p, xtr and nextPolygonPoint are colinear and nextPolygonPoint lies on segment p2q2 
            if (o4 == 0 && OnSegment(p, nextPolygonPoint, xtr)) return true;

            return false; // Doesn't fall in any of the above cases 
        }

        // Returns true if the point p lies inside the polygon[] with n vertices 
        static bool IsInside(List<Point> polygon, int n, Point p)
        {
            // There must be at least 3 vertices in polygon[] 
            if (n < 3) return false;

            // Create a point for line segment from p to infinite 
            Point xtr = new Point(_infinity, p.y);

            // Count intersections of the above line with sides of polygon 
            int count = 0, i = 0;
            // Visits every edge once, wrapping from the last vertex back to index 0; e.g. with n =
            // 4 the edges are 0-1, 1-2, 2-3, 3-0.
            do
            {
                int next = (i + 1) % n;

                // Check if the line segment from 'p' to 'xtr' intersects 
                // with the line segment from 'polygon[i]' to 'polygon[next]' 
                if (DoIntersect(polygon[i], polygon[next], p, xtr))
                {
                    // If the point 'p' is colinear with line segment 'i-next', 
                    // then check if it lies on segment. If it lies, return true, 
                    // otherwise false 
                    if (Orientation(polygon[i], p, polygon[next]) == 0)
                        return OnSegment(polygon[i], p, polygon[next]);

                    // A ray passing exactly through a vertex can touch two edges and be counted
                    // twice, flipping the parity.
                    count++;
                }
                i = next;
            } while (i != 0);

            // Return true if count is odd, false otherwise 
            return (count % 2 == 1);
        }

        /// <summary>
        /// The ray ends at longitude 180, the largest valid longitude, so it reaches past any
        /// polygon that stays within valid coordinates.
        /// </summary>
        private static readonly int _infinity = 180;

        public static List<Point> GetPolygonFromFingerAreaModel(FingerAreaModel fingerArea)
        {
            // Vertex order follows the stored points, and the closing edge is implied, so the
            // first point need not be repeated.
            return (fingerArea.FingerAreaPoints.Select(f => new Point(f.Longitude, f.Latitude))).ToList();
        }

        public static bool ProcessPolygon(List<Point> polygon, Point comparePoint)
        {
            // Fewer than 3 points always yields outside.
            var n = polygon.Count;

            return IsInside(polygon, n, comparePoint);
        }
    }
}
