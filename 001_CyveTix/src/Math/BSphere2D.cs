/*
 * Geometry helpers for 2D bounds. BSphere2D wraps a segment in the circle centred on its midpoint.
 * Vector2Edge turns a point list into consecutive segments and caches each segment's length and
 * its ratios to a shared max length.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CyveTix.Math
{
    public struct BSphere2D
    {
        public float radius;     
        public Vector2 origin;      

        public BSphere2D(Vector2 origin, float radius)
        {
            this.origin = origin;
            this.radius = radius;
        }
        public static BSphere2D FromLine(Vector2 a, Vector2 b)
        {
            Vector2 o = (a + b) * 0.5f;
            // The radius is half the segment length: a=(0,0) and b=(4,0) give origin (2,0) and
            // radius 2.
            return new BSphere2D(o, (b - o).magnitude);
        }
        public static bool Intersect(BSphere2D a, BSphere2D b)
        {
            // Compares the squared distance with the squared sum of the radii, which avoids a
            // square root. Circles that only touch do not count as intersecting.
            float d2 = (a.origin - b.origin).sqrMagnitude;
            float r = (a.radius + b.radius);
            return d2 < r * r;
        }

    }
    public class Plane2D
    {
        public Vector2 p;       // point on plane
        public Vector2 n;       // normal to plane
    }
    public class Vector2Edge
    {
        public Vector2 a;
        public Vector2 b;
        public float magnitude;     // length of segment
        public float t;             // length relative to max:  t = magnitude / max
        public float m;             // max relative to length:  m = max / magnitude
        public Vector2 Lerp(float t)
        {
            return Vector2.Lerp(a, b, t);
        }
 
            
        /// <summary>
        /// A max of zero makes t infinite, or NaN for a zero-length edge. A zero-length edge also
        /// makes m infinite.
        /// </summary>
        public void Update(float max)
        {
            magnitude = (a - b).magnitude;
            t = magnitude / max;
            m = max / magnitude;
            
        }
        /// <summary>
        /// Pairs each point with the next one, so n points give n-1 edges, and fewer than two
        /// points give an empty array.
        /// </summary>
        public static Vector2Edge[] FromPoints(List<Vector2> points, float max)
        {
            List<Vector2Edge> edges = new List<Vector2Edge>();
            for(int i=0; i+1 < points.Count; ++i)
            {
                Vector2Edge edge = new Vector2Edge()
                {
                    a = points[i],
                    b = points[i + 1],
                };
                edge.Update(max);
                edges.Add(edge);
            }
            return edges.ToArray();  
        }



    }
}
