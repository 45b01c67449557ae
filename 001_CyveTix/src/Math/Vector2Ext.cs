/*
 * Static 2D geometry helpers on Unity's Vector2: random points in rectangles, angles and
 * rotations, length clamping, segment, ray and circle intersection, interpolation and splines, and
 * polygon tests, triangulation, outline recovery and convex hull. Every method is stateless and
 * works only on its arguments, building any scratch arrays locally. The polygon routines treat a
 * vertex array as a closed ring, joining index i to (i + 1) % n. Most of them share one sign rule
 * from Cross and Area: a positive value is a counterclockwise turn in y-up axes, which PointSide
 * and IsCCW report as -1. Atan2-based methods return radians, while Direction and Rotate take
 * degrees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CyveTix.Math
{
    public static class Vector2Ext
    {
        /// <summary>
        /// Random Point in rect area.
        /// </summary>
        /// <param name="min">Area min point.</param>
        /// <param name="max">Area max point.</param>
        public static Vector2 Random(Vector2 min, Vector2 max)
        {
            // Each coordinate is drawn on its own with Unity's float Random.Range, so the point
            // lies in the axis-aligned box spanned by min and max.
            return new Vector2(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y));
        }

        /// <summary>
        /// Random Point in one of many rect areas.
        /// </summary>
        /// <param name="minmax">[Hx2] array of rect areas.</param>
        public static Vector2 Random(Vector2[] minmax)
        {
            // minmax holds rectangles as consecutive pairs: element 2k is the min corner and 2k +
            // 1 the max corner of rectangle k. Integer division drops a trailing unpaired element,
            // and fewer than two elements give count 0, which makes the modulo below throw
            // DivideByZeroException.
            var count = minmax.Length / 2;
            // Draws an integer from 0 to 998 and folds it onto a rectangle index with the modulo;
            // with three rectangles, a draw of 7 picks rectangle 1, whose corners are elements 2
            // and 3.
            var iRect = UnityEngine.Random.Range(0, 999) % count;
            return Random(minmax[iRect * 2], minmax[iRect * 2 + 1]);
        }

        public static Vector2 Random(Rect area)
        {
            // Offsets from the rectangle's x and y corner by a random share of its width and
            // height, so a Rect at (10, 20) sized 4 by 2 yields x in 10 to 14 and y in 20 to 22.
            return new Vector2(area.x + UnityEngine.Random.Range(0, area.width), area.y + UnityEngine.Random.Range(0, area.height));
        }

        public static Vector2 Random(Rect[] areas)
        {
            // Same index folding as the pair-array overload, over areas.Length; an empty array
            // makes the modulo throw.
            return Random(areas[UnityEngine.Random.Range(0, 999) % areas.Length]);
        }

        public static Vector2 Abs(Vector2 v)
        {
            return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
        }

        public static float Angle(Vector2 v)
        {
            // Returns radians from -π to π measured from the positive x axis; Direction takes
            // degrees, so convert with Mathf.Rad2Deg before feeding this back.
            return Mathf.Atan2(v.y, v.x);
        }

        public static Vector2 Negate(Vector2 v)
        {
            return new Vector2(-v.x, -v.y);
        }

        public static float AngleDifference(this Vector2 v1, Vector2 v2)
        {
            // Negate(Perpendicular(v1)) is (v1.y, -v1.x), so the first Atan2 argument is minus the
            // 2D cross of v1 and v2. The result is a signed angle in radians with clockwise turns
            // positive in y-up axes: v1 = (1, 0) and v2 = (0, 1) give -π/2.
            return Mathf.Atan2(Vector2.Dot(Negate(Perpendicular(v1)), v2), Vector2.Dot(v1, v2));
        }

        public static Vector2 Clamp(Vector2 v, float min, float max)
        {
            // Compares squared lengths to avoid a square root. A zero vector stays zero even when
            // min is positive, because Unity's normalized returns the zero vector for a near-zero
            // length.
            var del = v.sqrMagnitude;
            if (del < min * min)
                return v.normalized * min;
            if (del > max * max)
                return v.normalized * max;
            return v;
        }

        public static Vector2 ClampMin(Vector2 v, float min)
        {
            var del = v.sqrMagnitude;
            if (del < min * min)
                return v.normalized * min;
            return v;
        }

        public static Vector2 ClampMax(Vector2 v, float max)
        {
            var del = v.sqrMagnitude;
            if (del > max * max)
                return v.normalized * max;
            return v;
        }

        public static Vector2 Direction(float angle)
        {
            // Converts degrees to a unit vector: 0 gives (1, 0) and 90 gives about (0, 1).
            float t = Mathf.Deg2Rad * angle;
            return new Vector2(Mathf.Cos(t), Mathf.Sin(t));
        }

        /// <summary>
        /// Casting to int truncates toward zero rather than flooring, so (-1.7, 2.9) becomes (-1,
        /// 2).
        /// </summary>
        public static Vector2 Snap(Vector2 v) { return new Vector2((int)v.x, (int)v.y); }

        public static float RelativeAngle(Vector2 a, Vector2 b, Vector2 c)
        {
            // u and v point from the corner b toward a and c; the result is the signed angle
            // between them in radians, with the same sign rule as AngleDifference.
            Vector2 u = a - b;
            Vector2 v = c - b;

            return Mathf.Atan2(Vector2.Dot(-Perpendicular(u), v), Vector2.Dot(u, v));
        }

        public static float RelativeAngle(Vector2 a, Vector2 b)
        {
            // Same as the three-point form, with a and b used directly as the two direction
            // vectors.
            return Mathf.Atan2(Vector2.Dot(-Perpendicular(a), b), Vector2.Dot(a, b));
        }

        /* 2D Cross product extended to Vector3 */
        public static Vector2 Cross(Vector2 a, float s) { return new Vector2(s * a.y, -s * a.x); }

        /// <summary>
        /// Both scalar overloads turn the vector by 90 degrees and scale it by s: Cross(a, s) turns
        /// clockwise and Cross(s, a) counterclockwise in y-up axes, so a = (1, 0) with s = 2 gives
        /// (0, -2) and (0, 2).
        /// </summary>
        public static Vector2 Cross(float s, Vector2 a) { return new Vector2(-s * a.y, s * a.x); }

        public static Vector2 Rotate(Vector2 p, float angle)
        {
            // Angle is in degrees and a positive value turns counterclockwise in y-up axes: (1, 0)
            // rotated by 90 gives about (0, 1), with small float error from Cos and Sin.
            var degToRad = Mathf.Deg2Rad * angle;
            var cosTheta = Mathf.Cos(degToRad);
            var sinTheta = Mathf.Sin(degToRad);
            return new Vector2(
                (cosTheta * p.x - sinTheta * p.y),
                (sinTheta * p.x + cosTheta * p.y)
            );
        }

        public static Vector2 Rotate(Vector2 p, Vector2 c, float angle)
        {
            // Shifts p so that c is the origin, rotates, then shifts back.
            return Rotate(p - c, angle) + c;
        }

        public static Vector2 Perpendicular(Vector2 v)
        {
            // Turns by +90 degrees: (1, 0) becomes (0, 1). The sign of the angle methods above
            // depends on this direction.
            return new Vector2(-v.y, v.x);
        }

        /*
         * Linear Interpolation(lerp)
         */
        public static float LerpX(Vector2 a, Vector2 b, Vector2 p) { return (p.x - a.x) / (b.x - a.x); }

        /// <summary>
        /// Both give the inverse of a linear interpolation on one axis: with a.x = 0, b.x = 10 and
        /// p.x = 2.5 the factor is 0.25. Results outside 0..1 are not clamped, and equal
        /// coordinates on a and b make the divisor zero.
        /// </summary>
        public static float LerpY(Vector2 a, Vector2 b, Vector2 p) { return (p.y - a.y) / (b.y - a.y); }

        public static Vector2 ClampMagnitude(Vector2 v, float min, float max)
        {
            // Same result as Clamp; a min of zero leaves short vectors untouched.
            var del = v.sqrMagnitude;
            if (del < min * min)
                return v.normalized * min;
            if (del > max * max)
                return v.normalized * max;
            return v;
        }

        public static Vector2 Snap(Vector2 value, float snapValue)
        {
            // Rounds each coordinate to the nearest multiple of snapValue: with 0.5, x = 1.3 gives
            // 2.6, rounded to 3, so 1.5. Mathf.Round sends exact halves to the even integer.
            value.x = Mathf.Round(value.x / snapValue) * snapValue;
            value.y = Mathf.Round(value.y / snapValue) * snapValue;
            return value;
        }

        public static Vector2 ClosestPoint(Vector2 a, Vector2 b, Vector2 p, bool clamp = false)
        {
            Vector2 ap = p - a, ab = b - a;
            // dot is the projection factor of p onto the line through a and b, 0 at a and 1 at b.
            // With a = (0, 0), b = (4, 0) and p = (6, 3): 24 / 16 = 1.5 gives (6, 0), or (4, 0)
            // when clamp keeps the point on the segment. Equal a and b make the divisor zero.
            var dot = Vector2.Dot(ap, ab) / ab.SqrMagnitude();
            return a + ab * (clamp ? Mathf.Clamp01(dot) : dot);
        }

        public static float ClosestPointFactor(Vector2 a, Vector2 b, Vector2 p, bool clamp = false)
        {
            Vector2 ap = p - a, ab = b - a;

            // Returns only the factor that ClosestPoint multiplies into ab, with the same optional
            // clamp to 0..1.
            float dot = Vector2.Dot(ap, ab) / ab.SqrMagnitude();
            return (clamp ? Mathf.Clamp(dot, 0, 1) : dot);
        }

        public static float ClosestDistance(Vector2 a, Vector2 b, Vector2 p)
        {
            // Clamps to the segment, so this is the distance to the nearest point of segment ab,
            // not of the infinite line; DistanceToLine computes the same value.
            Vector2 result = ClosestPoint(a, b, p, true);
            return (p - result).magnitude;
        }

        public static float Cross(Vector2 a, Vector2 b)
        {
            // z component of the 3D cross product: positive when b lies counterclockwise from a in
            // y-up axes, and equal to twice the signed area of the triangle they span.
            return a.x * b.y - b.x * a.y;
        }

        public static int PointSide(Vector2 a, Vector2 b, Vector2 p)
        {
            // Left of the directed line from a to b gives -1, right gives 1 and on it gives 0: a =
            // (0, 0), b = (1, 0), p = (0, 1) make cross 1 and return -1.
            var cross = Cross(b - a, p - a);
            if (cross > 0) return -1; // CCW
            if (cross < 0) return 1; // CW
            return 0;
        }

        public static int PointSide(Vector2 a, Vector2 b, Vector2 p, float epsilon)
        {
            // A cross value within ±epsilon counts as on the line; epsilon is compared with the
            // raw cross product, which grows with the lengths of ab and ap, not with a distance.
            float cross = Cross(b - a, p - a);
            if (cross > epsilon) return -1; // CCW
            if (cross < -epsilon) return 1; // CW
            return 0;
        }

        public static bool CrossPoint(Vector2 v0s, Vector2 v0e, Vector2 v1s, Vector2 v1e, out Vector2 p)
        {
            // d is the 2D cross of the two segment directions; zero means parallel or collinear,
            // and those cases return false even when the segments overlap.
            float d = (v1e.y - v1s.y) * (v0e.x - v0s.x) - (v1e.x - v1s.x) * (v0e.y - v0s.y);
            if (d != 0)
            {
                // ub, built from the v1 direction, is the factor along v0, and ua is the factor
                // along v1. Both in 0..1, endpoints included, means the segments meet, and the
                // point is taken on v0 at ub.
                var ua = ((v0e.x - v0s.x) * (v0s.y - v1s.y) - (v0e.y - v0s.y) * (v0s.x - v1s.x)) / d;
                var ub = ((v1e.x - v1s.x) * (v0s.y - v1s.y) - (v1e.y - v1s.y) * (v0s.x - v1s.x)) / d;
                if (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1)
                {
                    p = Vector2.Lerp(v0s, v0e, ub);
                    return true;
                }
            }
            p = Vector2.zero;
            return false;
        }

        public static float DistanceToLine(Vector2 a, Vector2 b, Vector2 p)
        {
            // Same value as ClosestDistance: the distance from p to the clamped segment ab.
            Vector2 c = ClosestPoint(a, b, p, true);
            return (p - c).magnitude;
        }

        public static bool CrossPointWithFactors(Vector2 v0s, Vector2 v0e, Vector2 v1s, Vector2 v1e, out Vector2 p, out float u0, out float u1)
        {
            float d = (v1e.y - v1s.y) * (v0e.x - v0s.x) - (v1e.x - v1s.x) * (v0e.y - v0s.y);
            if (d != 0)
            {
                var ub = ((v1e.x - v1s.x) * (v0s.y - v1s.y) - (v1e.y - v1s.y) * (v0s.x - v1s.x));
                var ua = ((v0e.x - v0s.x) * (v0s.y - v1s.y) - (v0e.y - v0s.y) * (v0s.x - v1s.x));
                // u0 is the factor along v0 and u1 the factor along v1. For v0 from (0, 0) to (2,
                // 0) and v1 from (1, -1) to (1, 1): d = 4 and both numerators are 2, so u0 = u1 =
                // 0.5 and p = (1, 0).
                u0 = ub / d;
                u1 = ua / d;

                // Strict bounds, unlike CrossPoint and Intersect: segments that only touch at an
                // endpoint report no crossing, and on any false result both factors are reset to
                // 0.
                if (0 < u0 && u0 < 1 && 0 < u1 && u1 < 1)
                {
                    p = Vector2.Lerp(v0s, v0e, u0);
                    return true;
                }
            }
            u0 = 0;
            u1 = 0;
            p = Vector2.zero;
            return false;
        }

        public static bool PointOnLine(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            Vector2 ap = p - a;
            // Tests collinearity with the infinite line through a and b, not the segment.
            // float.Epsilon is the smallest positive float, so only a cross product of essentially
            // exactly zero passes.
            return Mathf.Abs(Cross(ab, ap)) < float.Epsilon;
        }

        public static Vector2 RayPoint(Vector2 o, Vector2 d, float t)
        {
            return o + d * t;
        }

        public static bool RayIntersect(Vector2 o, Vector2 d, Vector2 a, Vector2 b, out float t, bool clamp = false)
        {
            Vector2 oa = o - a, ab = b - a;
            // n is d turned by +90 degrees; div = ab·n equals the 2D cross of d and ab, and is
            // near zero when the ray and the segment are parallel.
            Vector2 n = new Vector2(-d.y, d.x);
            var div = Vector2.Dot(ab, n);
            if (Mathf.Abs(div) < 0.000001f)
            {
                t = 0;
                return false;
            }

            // Solves o + d·t = a + ab·u for t, which is in units of d's length and is a distance
            // only when d has unit length. t keeps its value even when the method returns false.
            t = Cross(ab, oa) / div;
            if (t >= 0)
            {
                if (clamp)
                {
                    // u is the position along ab, 0 at a and 1 at b; without clamp the line
                    // through a and b is treated as infinite.
                    var u = Vector2.Dot(oa, n) / div;
                    if (u >= 0 && u <= 1)
                        return true;
                    else
                        return false;
                }
                return true;
            }
            return false;
        }

        public static bool RayIntersect(Vector2 o, Vector2 d, Plane2D plane, out float t)
        {
            Vector2 w = plane.p - o;
            float ndotd = Vector2.Dot(plane.n, d);
            // A hit counts only when d has a positive dot product with the plane normal, so rays
            // parallel to the plane or heading against the normal are rejected; the hit must also
            // lie more than 0.00001 ahead of o.
            if (ndotd > 0.00001f)
            {
                t = Vector2.Dot(w, plane.n) / ndotd;
                return t > 0.00001f;
            }

            t = 0;
            return false;
        }

        public static bool RayIntersect(Vector2 o, Vector2 d, Vector2 p, float r, out float tn, out float tf)
        {
            // a is the projection of p - o onto d, so b is the foot of the perpendicular from p
            // when d has unit length, and csqr is the squared distance from p to that foot. o =
            // (0, 0), d = (1, 0), p = (5, 0), r = 2 give a = 5, csqr = 0, tr = 2, tn = 3 and tf =
            // 7.
            var a = d.x * (p.x - o.x) + d.y * (p.y - o.y);
            var c = r * r;
            var b = o + d * a;
            float csqr;
            Vector2 pb = p - b;
            csqr = pb.sqrMagnitude;
            // Exact tangency returns the single touch point as both values; tn can be negative
            // when o is inside the circle.
            if (csqr == c)
            {
                tn = tf = a;
                return true;
            }
            if (csqr < c)
            {
                var tr = Mathf.Sqrt(c - csqr);
                tn = a - tr;
                tf = a + tr;
                return true;
            }
            tn = tf = 0;
            return false;
        }

        public static bool Intersect(Vector2 v0s, Vector2 v0e, Vector2 v1s, Vector2 v1e)
        {
            // Same test as CrossPoint without computing the point: endpoints count, and parallel
            // or collinear pairs return false.
            float d = (v1e.y - v1s.y) * (v0e.x - v0s.x) - (v1e.x - v1s.x) * (v0e.y - v0s.y);
            if (d != 0)
            {
                var ua = ((v0e.x - v0s.x) * (v0s.y - v1s.y) - (v0e.y - v0s.y) * (v0s.x - v1s.x)) / d;
                var ub = ((v1e.x - v1s.x) * (v0s.y - v1s.y) - (v1e.y - v1s.y) * (v0s.x - v1s.x)) / d;
                return (ua >= 0 && ua <= 1 && ub >= 0 && ub <= 1);
            }
            return false;
        }

        /// <summary>
        /// Returns integer winding value:
        /// -1 if a,b,c are ordered counter-clockwise, 
        /// +1 if a,b,c are ordered clockwise, 
        /// 0 if a,b,c are collinear.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <returns></returns>
        public static int IsCCW(Vector2 a, Vector2 b, Vector2 c)
        {
            float area = Area(a, b, c);
            if (area > 0) return -1;
            if (area < 0) return 1;
            return 0;
        }

        public static float Area(Vector2 a, Vector2 b, Vector2 c)
        {
            // Twice the signed triangle area, positive for a counterclockwise a, b, c in y-up
            // axes: (0, 0), (1, 0), (0, 1) gives 1.
            return (b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y);
        }

        public static Vector2 Minimize(Vector2 a, Vector2 b)
        {
            return new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
        }

        public static Vector2 Maximize(Vector2 a, Vector2 b)
        {
            return new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
        }

        public static Vector2 Minimum(Vector2[] list)
        {
            // Starts at float.MaxValue so the first element always replaces it; an empty list
            // returns (float.MaxValue, float.MaxValue), and Maximum likewise returns
            // float.MinValue components.
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            for (int i = 0; i < list.Length; ++i)
                min = Minimize(min, list[i]);
            return min;
        }

        public static Vector2 Maximum(Vector2[] list)
        {
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < list.Length; ++i)
                max = Maximize(max, list[i]);
            return max;
        }

        public static Vector2 Minimum(List<Vector2> list)
        {
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
            for (int i = 0; i < list.Count; ++i)
                min = Minimize(min, list[i]);
            return min;
        }

        public static Vector2 Maximum(List<Vector2> list)
        {
            Vector2 max = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < list.Count; i++)
                max = Maximize(max, list[i]);
            return max;
        }

        public static Vector2 Center(Vector2[] list)
        {
            var min = Minimum(list);
            var max = Maximum(list);

            // Midpoint of the axis-aligned bounding box, not the vertex average: (0, 0), (1, 0),
            // (4, 0) give (2, 0).
            return new Vector2(min.x + max.x, min.y + max.y) * 0.5f;
        }

        public static Vector2 ParabolicCurve(Vector2 p0, Vector2 p1, Vector2 p2, float t)
        {
            float tsqr, tInv, tInvsqr;
            tsqr = t * t;
            tInv = 1.0f - t;
            tInvsqr = tInv * tInv;

            // Quadratic Bézier with control point p1: t = 0 gives p0, t = 1 gives p2, and t = 0.5
            // gives 0.25·p0 + 0.5·p1 + 0.25·p2; t outside 0..1 extrapolates.
            return (tInvsqr * p0) + (2 * t * tInv * p1) + (tsqr * p2);
        }

        public static Vector2 Projection(Vector2 a, Vector2 b)
        {
            // Component of a along b; b must be nonzero because its squared length is the divisor.
            // Rejection subtracts this to keep the part of a perpendicular to b.
            return b * (Vector2.Dot(a, b) / Mathf.Pow(b.magnitude, 2));
        }

        public static Vector2 Rejection(Vector2 a, Vector2 b)
        {
            return a - Projection(a, b);
        }

        public static Vector2 Reflection(Vector2 v, Vector2 n)
        {
            // Reflects v across the line with normal n, assuming n has unit length: v = (1, -1)
            // and n = (0, 1) give f = -1 and the result (1, 1).
            var f = Vector2.Dot(v, n);
            var nf = 2 * n;
            var fn = nf * f;
            return v - fn;
        }

        public static Vector2 CubicInterpolate(Vector2 v0, Vector2 v1, Vector2 v2, Vector2 v3, float x)
        {
            float x2 = x * x;
            float x3 = x2 * x;

            Vector2 v3v2 = v3 - v2, v0v1 = v0 - v1;

            // Coefficients of a cubic that passes through v1 at x = 0 and v2 at x = 1, since a + b
            // + c + d reduces to v2; v0 and v3 only shape the curve between them.
            Vector2 a = v3v2 - v0v1;
            Vector2 b = v0v1 - a;
            Vector2 c = v2 - v0;
            Vector2 d = v1;

            return a * x3 + b * x2 + c * x + d;
        }

        public static Vector2 CubicInterpolate(Vector2[] tb, float t)
        {
            // Negative t is raised to 0, then the window start i moves down until four points fit,
            // so past the end the last window is extrapolated. With six points, t = 1.5 uses
            // points 1..4 at x = 0.5, while t = 4.5 ends with i = 2 and x = 2.5.
            if (t < 0) t = 0;
            int i = (int)Mathf.Floor(t);
            while ((i + 3) >= tb.Length) i--;
            t = t - i;
            return CubicInterpolate(tb[i], tb[i + 1], tb[i + 2], tb[i + 3], t);
        }

        public static Vector2 Spline(Vector2[] tb, float t)
        {
            // Uniform cubic B-spline: u is one minus the fractional part of t, and b0..b3 are the
            // four basis weights, which sum to 1. At a whole t the weights are 1/6, 4/6, 1/6 and
            // 0, so the curve passes near, not through, tb[idx + 1]. t must not be negative and tb
            // must hold index floor(t) + 3.
            int idx = (int)Mathf.Floor(t);
            float u = 1.0f - (t - idx);
            float tt = u * u;
            float ttt = u * u * u;

            float b0 = (1.0f / 6.0f) * ttt;
            float b1 = (1.0f / 6.0f) * (-3.0f * ttt + 3.0f * tt + 3.0f * u + 1.0f);
            float b2 = (1.0f / 6.0f) * (3.0f * ttt - 6.0f * tt + 4.0f);
            float b3 = (1.0f / 6.0f) * ((1.0f - u) * (1.0f - u) * (1.0f - u));

            return tb[idx] * b0 + tb[idx + 1] * b1 + tb[idx + 2] * b2 + tb[idx + 3] * b3;
        }

        public static Vector2 SplineTangent(Vector2[] tb, float t)
        {
            var p0 = Spline(tb, t);
            // Forward difference over 0.05 of t, then normalized; t + 0.05 must still fall within
            // Spline's index range.
            var p1 = Spline(tb, t + 0.05f);
            var dir = p1 - p0;
            dir.Normalize();
            return dir;
        }

        public static bool IsPointInsideConvexPolygon(Vector2[] list, Vector2 p)
        {
            // side stays 0 until some edge gives a nonzero side; after that, any edge putting p on
            // the opposite side rejects it. Points on an edge count as inside, and either winding
            // works.
            int side = 0;
            for (int i = 0; i < list.Length; i++)
            {
                int start = i;
                int ending = (i + 1) % list.Length;

                int s = PointSide(list[start], list[ending], p);
                if (side == 0)
                    side = s;
                else
                {
                    if (side != s && s != 0)
                        return false;
                }
            }
            return true;
        }

        public static bool IsPointInsideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 p)
        {
            // True when p is right of or on each directed edge ab, bc and ca, which means inside
            // or on the boundary of a clockwise triangle in y-up axes; Triangulate calls it on
            // such clockwise triples.
            if (Area(a, b, p) > 0) return false;
            if (Area(b, c, p) > 0) return false;
            if (Area(c, a, p) > 0) return false;
            return true;
        }

        public static float Magnitude(Vector2 a, Vector2 b)
        {
            return (a - b).magnitude;
        }

        public static float Magnitude(List<Vector2> vectors)
        {
            float result = 0;
            // Length of the open polyline: no closing segment from the last point to the first is
            // added, and fewer than two points give 0.
            for (int i = 0; i + 1 < vectors.Count; ++i)
                result += Magnitude(vectors[i], vectors[i + 1]);

            return result;
        }

        public static Vector2 EvaluatePoint(List<Vector2Edge> edges, float t)
        {
            // Walks the edges, subtracting each edge's t from the parameter until it is at most
            // the current edge's t, then passes the parameter times that edge's m to its Lerp. If
            // the parameter exceeds the sum of all edge t values, the first edge's a is returned;
            // an empty list throws there.
            for (int i = 0; i < edges.Count; i++)
            {
                if (t <= edges[i].t)
                    return edges[i].Lerp(t * edges[i].m);
                t -= edges[i].t;
            }
            return edges[0].a;
        }

        public static bool IsPointInsidePolygon(Vector2[] list, Vector2 p)
        {
            // To keep track of the previous and the next points in the cirular doubly polygon linked list
            Point[] points = new Point[list.Length];

            // The prev and next table only encodes i + 1 with wraparound, so the do loop visits
            // each edge once and stops when iA returns to vertex 0.
            int n = list.Length;
            int prevIdx = n - 1;
            for (int i = 0; i < n; ++i)
            {
                points[i].prev = (i + prevIdx) % n;
                points[i].next = (i + 1) % n;
            }

            int iA = 0; // a index
            int iB = points[iA].next; // b index from linked list

            bool oddCross = false;
            do
            {
                // Half-open rule: an edge counts only if p.y is at or above one endpoint and
                // strictly above the other, so a vertex exactly at p.y is not counted twice and
                // horizontal edges never count.
                if (((list[iA].y < p.y) && (list[iB].y >= p.y)) || ((list[iB].y < p.y) && (list[iA].y >= p.y)))
                {
                    if ((list[iA].x <= p.x) || (list[iB].x <= p.x))
                    {
                        // Toggles when the edge meets the horizontal line through p strictly left
                        // of p; an odd number of such crossings means inside under the even-odd
                        // rule. The outer x test skips edges lying wholly to the right of p.
                        oddCross ^= list[iA].x + (p.y - list[iA].y) / (list[iB].y - list[iA].y) * (list[iB].x - list[iA].x) < p.x;
                    }
                }
                iA = iB;
                iB = points[iA].next;
            }
            while (iA != 0);
            return oddCross;
        }

        /// <summary>
        /// Shoelace sum, positive for counter-clockwise in y-up axes. PolygonArea returns half the
        /// absolute sum, the area: the unit square gives 1.
        /// </summary>
        public static bool IsPolygonCCW(Vector2[] list)
        {
            float sum = 0;
            int prev = list.Length - 1;
            for (int i = 0; i < list.Length; ++i)
            {
                sum += list[prev].x * list[i].y;
                sum -= list[i].x * list[prev].y;
                prev = i;
            }
            return sum > 0;
        }

        public static float PolygonArea(Vector2[] list)
        {
            float sum = 0;
            int prev = list.Length - 1;
            for (int i = 0; i < list.Length; ++i)
            {
                sum += list[prev].x * list[i].y;
                sum -= list[i].x * list[prev].y;
                prev = i;
            }
            return Mathf.Abs(sum) / 2;
        }

        public static bool IsPolygonCW(Vector2[] list)
        {
            float sum = 0;
            int prev = list.Length - 1;
            for (int i = 0; i < list.Length; ++i)
            {
                sum += list[prev].x * list[i].y;
                sum -= list[i].x * list[prev].y;
                prev = i;
            }
            // Same shoelace sum as IsPolygonCCW; a list with zero signed area, including an empty
            // one, returns false from both.
            return sum < 0;
        }

        /// <summary>
        /// Polygon Helper functions
        /// </summary>
        /// <param name="list"></param>
        /// <param name="p"></param>
        public static int FindNearestPoint(Vector2[] list, Vector2 p)
        {
            var closestSquared = float.MaxValue;
            // Returns -1 for an empty list; on equal distances the earliest index wins because the
            // comparison is strict.
            int nearest = -1;
            for (int i = 0; i < list.Length; i++)
            {
                var dsqr = (p - list[i]).sqrMagnitude;
                if (dsqr < closestSquared)
                {
                    closestSquared = dsqr;
                    nearest = i;
                }
            }
            return nearest;
        }

        public static int FindNearestPoint(IList<Vector2> list, Vector2 p)
        {
            var closestSquared = float.MaxValue;
            int nearest = -1;
            for (int i = 0; i < list.Count; i++)
            {
                var dsqr = (p - list[i]).sqrMagnitude;
                if (dsqr < closestSquared)
                {
                    closestSquared = dsqr;
                    nearest = i;
                }
            }
            return nearest;
        }

        public static int FindNearestEdge(Vector2[] list, Vector2 p)
        {
            var closestDistance = float.MaxValue;
            int nearest = -1;

            for (int i = 0; i < list.Length; i++)
            {
                // Edge i runs from vertex i to vertex i + 1, and the last edge wraps to vertex 0;
                // the returned index names the edge's first vertex, with -1 for an empty list and
                // the earliest index on ties.
                int j = (i + 1) % list.Length;
                var dist = ClosestDistance(list[i], list[j], p);
                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    nearest = i;
                }
            }
            return nearest;
        }

        public static int FindNearestEdge(IList<Vector2> list, Vector2 p)
        {
            var closestDistance = float.MaxValue;
            int nearest = -1;

            for (int i = 0; i < list.Count; i++)
            {
                int j = (i + 1) % list.Count;
                var dist = ClosestDistance(list[i], list[j], p);
                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    nearest = i;
                }
            }
            return nearest;
        }

        private static Point[] PolygonPoints(Vector2[] list)
        {
            // Builds the ring table the polygon tests use: vertex i gets prev (i + n - 1) % n and
            // next (i + 1) % n, so for n = 4 vertex 0 has prev 3 and next 1; bbox keeps its
            // default value.
            var n = list.Length;
            Point[] points = new Point[n];
            int prevIdx = n - 1;
            for (int i = 0; i < n; ++i)
            {
                points[i].prev = (i + prevIdx) % n;
                points[i].next = (i + 1) % n;
            }
            return points;
        }

        public static bool IsSimplex(Vector2[] list)
        {
            // To keep track of the previous and the next points in the cirular doubly polygon linked list
            Point[] points = new Point[list.Length];

            var n = list.Length;
            // Triangles and smaller lists are reported as simple without any test.
            if (n < 4)
                return true;

            int prevIdx = n - 1;
            for (int i = 0; i < n; ++i)
            {
                points[i].prev = (i + prevIdx) % n;
                points[i].next = (i + 1) % n;
            }
            // Initializing bounding boxes
            for (int i = 0; i < n; i++)
            {
                int cur = i;
                int next = points[cur].next;
                // The box of edge i spans vertices i and next; the cheap box overlap test below
                // filters pairs before the exact segment test.
                points[i].bbox = BBox2D.FromLine(list[cur], list[next]);
            }
            for (int i = 0; i < n - 2; i++)
            {
                // j starts at i + 2 to skip the edge sharing vertex i + 1, and jj caps the inner
                // loop at n - 3 edges so that edge 0 is not paired with the last edge, which
                // shares vertex 0. For n = 5: i = 0 tests edges 2 and 3, i = 1 tests 3 and 4, and
                // i = 2 tests 4.
                for (int j = i + 2, jj = 0; j < n && jj < n - 3; j++, jj++)
                {
                    if (BBox2D.Intersect(points[i].bbox, points[j].bbox))
                    {
                        int ai = i;
                        int bi = points[i].next;
                        int aj = j;
                        int bj = points[j].next;
                        // Intersect includes endpoints, so non-adjacent edges that merely touch
                        // also make the polygon non-simple; the offending pair is logged before
                        // returning.
                        if (Intersect(list[ai], list[bi], list[aj], list[bj]))
                        {
                            Debug.Log("Simplex on [" + ai + "," + bi + "] - [" + aj + "," + bj + "]");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Undirected edge between two vertex indices, used by PolygonFromTriangles; ushort limits
        /// the indices to 0..65535.
        /// </summary>
        public class Edge
        {
            public ushort a;
            public ushort b;

            public Edge(ushort a, ushort b)
            {
                this.a = a;
                this.b = b;
            }

            public static bool Compare(Edge e1, Edge e2)
            {
                // Ignores direction, so [2,5] equals [5,2]. This is what lets a side shared by two
                // triangles, walked one way by each, cancel out.
                return (e1.a == e2.a && e1.b == e2.b) || (e1.a == e2.b && e1.b == e2.a);
            }

            public override string ToString()
            {
                return string.Format("Edge [" + a + "," + b + "]");
            }
        }

        /// <summary>
        /// Ring entry per vertex: next and prev are indices into the same array, and bbox holds the
        /// box of the edge from this vertex to next, filled only by IsSimplex.
        /// </summary>
        private struct Point
        {
            public int next;
            public int prev;
            public BBox2D bbox;
        }

        public static bool IsConvex(Vector2[] list)
        {
            // To keep track of the previous and the next points in the cirular doubly polygon linked list
            Point[] points = new Point[list.Length];

            int n = list.Length;
            int prevIdx = n - 1;
            for (int i = 0; i < n; ++i)
            {
                points[i].prev = (i + prevIdx) % n;
                points[i].next = (i + 1) % n;
            }
            int side = 0;
            for (int i = 0; i < n; i++)
            {
                int cur = i;
                int prev = points[cur].prev;
                int next = points[cur].next;
                // Turn direction at vertex cur; the polygon is convex when every nonzero turn has
                // the same sign. Collinear vertices are ignored, so a fully flat list also passes
                // and IsConcave is false for it.
                int s = PointSide(list[prev], list[cur], list[next]);
                if (side == 0)
                    side = s;
                else
                {
                    if (side != s && s != 0)
                        return false;
                }
            }
            return true;
        }

        public static bool IsConcave(Vector2[] list)
        {
            return !IsConvex(list);
        }

        public static bool IsFlat(Vector2[] list)
        {
            // To keep track of the previous and the next points in the cirular doubly polygon linked list
            Point[] points = new Point[list.Length];

            int n = list.Length;
            int prevIdx = n - 1;
            for (int i = 0; i < n; ++i)
            {
                points[i].prev = (i + prevIdx) % n;
                points[i].next = (i + 1) % n;
            }
            for (int i = 0; i < n; i++)
            {
                int cur = i;
                int prev = points[cur].prev;
                int next = points[cur].next;
                // Any nonzero turn at any vertex makes the list non-flat; every triple must have
                // an exactly zero cross product.
                if (PointSide(list[prev], list[cur], list[next]) != 0)
                    return false;
            }

            return true;
        }

        public static int Triangulate(Vector2[] list, List<int> tris)
        {
            if (list.Length > 2)
            {
                // To keep track of the previous and the next points in the cirular doubly polygon linked list
                Point[] points = new Point[list.Length];

                int n = list.Length;
                int prevIdx = n - 1;
                for (int i = 0; i < n; ++i)
                {
                    points[i].prev = (i + prevIdx) % n;
                    points[i].next = (i + 1) % n;
                }

                var idxa = 0;
                var idxb = points[idxa].next;
                var idxc = points[idxb].next;

                // Bounds the loop to 999 passes; if no ear can be clipped by then, the method
                // returns with only the triangles found so far.
                var repeat = 1000;

                // The ring shrinks as vertices are unlinked; the walk ends when c reaches a, which
                // happens once only two vertices remain linked.
                while (idxa != idxc && (repeat = repeat - 1) > 0)
                {
                    // Negative area is a clockwise turn and a candidate ear, positive slides the
                    // window on, and zero marks a collinear triple. For the clockwise square
                    // (0,0), (0,1), (1,1), (1,0), triples 0,1,2 and then 0,2,3 both have area -1
                    // and no other vertex inside, giving 2 triangles.
                    var side = Area(list[idxa], list[idxb], list[idxc]);
                    if (side > 0)
                    {
                        idxa = idxb;
                        idxb = idxc;
                        idxc = points[idxc].next;
                    }
                    else if (side < 0)
                    {
                        bool empty = true;
                        // Checks each vertex still in the ring outside the window, from after c
                        // around to before a; IsPointInsideTriangle counts boundary points, so a
                        // vertex lying on the triangle's edge also blocks the ear.
                        int idxp = points[idxc].next;
                        while (idxp != idxa)
                        {
                            if (IsPointInsideTriangle(list[idxa], list[idxb], list[idxc], list[idxp]))
                            {
                                empty = false;
                                break;
                            }
                            idxp = points[idxp].next;
                        }
                        if (empty)
                        {
                            tris.Add(idxa); tris.Add(idxb); tris.Add(idxc);

                            // Unlinks b by joining a straight to c; only a's next and c's prev
                            // need changing, since b is never visited again.
                            points[idxa].next = idxc;
                            points[idxc].prev = idxa;

                            idxb = idxc;
                            idxc = points[idxb].next;
                        }
                        else
                        {
                            idxa = idxb;
                            idxb = idxc;
                            idxc = points[idxc].next;
                        }
                    }
                    else
                    {
                        // avoid degenerate line
                        float abdist = (list[idxa] - list[idxb]).sqrMagnitude;
                        float acdist = (list[idxa] - list[idxc]).sqrMagnitude;

                        // Drops whichever of b or c is nearer to a: if ab is shorter, b is
                        // unlinked as in the ear case, otherwise c is unlinked by pointing b at
                        // c's next.
                        if (abdist < acdist)
                        {
                            points[idxa].next = idxc;
                            points[idxc].prev = idxa;
                            idxb = idxc;
                            idxc = points[idxb].next;
                        }
                        else
                        {
                            points[idxb].next = points[idxc].next;
                            idxc = points[idxb].next;
                            points[idxc].prev = idxb;
                        }
                    }
                }
                // Counts triangles over the whole list, so entries already present in tris are
                // included; fewer than three vertices add nothing and return 0.
                return tris.Count / 3;
            }
            return 0;
        }

        public static void EdgeCheckAndAdd(LinkedList<Edge> root, Edge edge)
        {
            // Toggles the edge in the list: an equal edge in either direction is removed,
            // otherwise the edge is appended. root must hold at least one edge, because the first
            // node is read before any null check.
            LinkedListNode<Edge> it = root.First;
            do
            {
                if (Edge.Compare(it.Value, edge))
                {
                    root.Remove(it);
                    return;
                }
                it = it.Next;
            }
            while (it != root.First && it != null);

            root.AddLast(edge);
        }

        public static LinkedListNode<Edge> FindEdge(LinkedList<Edge> root, ushort value)
        {
            // Returns the first edge that starts at value, or null if none does.
            LinkedListNode<Edge> it = root.First;
            while (it != null)
            {
                if (it.Value.a == value) return it;
                it = it.Next;
                if (it == root.First) break;
            }
            return null;
        }

        public static ushort[] PolygonFromTriangles(ushort[] tris)
        {
            LinkedList<Edge> edges = new LinkedList<Edge>();

            // The first triangle seeds the list directly because EdgeCheckAndAdd needs a nonempty
            // list; tris is read in groups of three indices.
            edges.AddFirst(new Edge(tris[0], tris[1]));
            edges.AddLast(new Edge(tris[1], tris[2]));
            edges.AddLast(new Edge(tris[2], tris[0]));

            for (int i = 3; i < tris.Length; i += 3)
            {
                // Sides shared by two triangles cancel, leaving the outline: for triangles 0,1,2
                // and 0,2,3, the second triangle's side 0-2 removes 2-0, leaving 0-1, 1-2, 2-3 and
                // 3-0.
                EdgeCheckAndAdd(edges, new Edge(tris[i], tris[i + 1]));
                EdgeCheckAndAdd(edges, new Edge(tris[i + 1], tris[i + 2]));
                EdgeCheckAndAdd(edges, new Edge(tris[i + 2], tris[i]));
            }

            ushort[] polygon = new ushort[edges.Count];
            int n = edges.Count;
            int k = 0;
            var it = edges.First;
            for (int i = 0; i < n; i++)
            {
                polygon[k++] = it.Value.a;
                // Chains edges by matching this edge's end to another edge's start, removing each
                // edge once it is recorded; the example above yields 0, 1, 2, 3. If the chain
                // breaks early, the remaining entries stay 0.
                var next = FindEdge(edges, it.Value.b);
                if (next == null) break;
                edges.Remove(it);
                it = next;
            }

            return polygon;
        }

        /// <summary>
        /// Monotone-chain convex hull over the first n points of input, which must already be
        /// sorted by x and then by y. It writes the lower hull left to right, then the upper hull
        /// right to left, so the output runs counterclockwise in y-up axes and ends by repeating
        /// its first point. output needs room for n + 1 points, and the return value is the count
        /// written.
        /// </summary>
        public static int ConvexHull(Vector2[] input, int n, Vector2[] output)
        {
            int bot = 0, top = (-1);

            int it = 0;
            int i;

            // Get the indices of points with min x-coord and min|max y-coord
            float xmin = input[0].x;
            // minmax becomes the last index sharing the smallest x, which is the top of the
            // leftmost column when ties are sorted by y.
            for (i = 1; i < n; i++) if (input[i].x != xmin) break;
            int minmax = i - 1;

            // degenerate case: all x-coords == xmin
            if (minmax == n - 1)
            {      
                // Example: (0, 0) and (0, 2) give (0, 0), (0, 2), (0, 0) and return 3; a single
                // point gives that point twice and returns 2.
                output[++top] = input[it];

                if (input[minmax].y != input[it].y)
                    output[++top] = input[minmax];

                output[++top] = input[it]; // add polygon endpoint
                return top + 1;
            }

            int maxmax = n - 1;

            float xmax = input[n - 1].x;
            // maxmin becomes the first index with the largest x; maxmax, the last index, is the
            // top of that column.
            for (i = n - 2; i >= 0; i--) if (input[i].x != xmax) break;
            int maxmin = i + 1;

            // Compute the lower hull on the stack
            output[++top] = input[it];     // put min point on hull

            // Points above or on the line from the min point to maxmin cannot be on the lower hull
            // and are skipped, except maxmin itself, which always ends the lower chain.
            for (i = minmax; ++i <= maxmin;)
            {
                // the lower line joins P[minmin] with P[maxmin]
                if (PointSide(input[it], input[maxmin], input[i]) <= 0 && i < maxmin)
                    continue;

                while (top > 0)
                {
                    // Pops while the last two hull points and the new point fail to make a strict
                    // left turn, so collinear points are dropped from the hull.
                    if (PointSide(output[top - 1], output[top], input[i]) >= 0)
                        top--;
                    else break;
                }

                output[++top] = input[i];
            }

            // When the rightmost column holds more than one point, its top joins the hull before
            // the upper chain starts.
            if (maxmax != maxmin) output[++top] = input[maxmax];

            // bot marks where the upper chain begins, so its popping never removes points of the
            // lower chain.
            bot = top;

            // Walks right to left, skipping points below or on the line from maxmax to minmax,
            // except minmax itself.
            for (i = maxmin; --i >= minmax;)
            {
                // the upper line joins P[maxmax] with P[minmax]
                if (PointSide(input[maxmax], input[minmax], input[i]) <= 0 && i > minmax)
                    continue;

                while (top > bot)
                {
                    if (PointSide(output[top - 1], output[top], input[i]) >= 0)
                        top--;
                    else break;
                }

                output[++top] = input[i];
            }

            if (minmax != it)
                output[++top] = input[it];  // join top to lower, with dup

            return top + 1;
        }
    }
}
