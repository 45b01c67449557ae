/*
 * Holds a 2D intersection result: a point, two float factors and a validity flag.
 */
using System;
using UnityEngine;

namespace CyveTix.Math
{
    public struct Intersection2D
    {
        public Vector2 point;
        public float uFactor;
        public float vFactor;
        public bool valid;
    }
}
