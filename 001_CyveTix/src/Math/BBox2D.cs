/*
 * Axis-aligned 2D box stored as min and max corners. It can be built from two corners, from a
 * two-element array or from a segment's endpoints, and it has an overlap test.
 */
using UnityEngine;

namespace CyveTix.Math
{
    public struct BBox2D
    {
        public Vector2 min;
        public Vector2 max;

        public BBox2D(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }
        public BBox2D(Vector2[] bbox)
        {
            min = bbox[0];
            max = bbox[1];
        }
        public static BBox2D FromLine(Vector2 a, Vector2 b)
        {
            return new BBox2D(Vector2Ext.Minimize(a, b), Vector2Ext.Maximize(a, b));
        }
        /// <summary>
        /// Returns false only when one box lies wholly beyond the other on an axis, so boxes that
        /// share just an edge count as intersecting.
        /// </summary>
        public static bool Intersect(BBox2D a, BBox2D b)
        {
            if (a.max.x < b.min.x)
                return false;
            if (b.max.x < a.min.x)
                return false;
            if (a.max.y < b.min.y)
                return false;
            if (b.max.y < a.min.y)
                return false;
            return true;
        }
    }
}
