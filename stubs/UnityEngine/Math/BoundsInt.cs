// Stands in for Unity's UnityEngine.BoundsInt (with its PositionEnumerator).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A corner and a signed size are stored, so min and max are the lesser and greater ends on
    /// each axis. Setting a min keeps the max where it was. Contains treats max as exclusive. The
    /// enumerator starts one step before min in x, so its first MoveNext lands on min.
    /// </summary>
    public struct BoundsInt
    {
        private Vector3Int m_Position;
        private Vector3Int m_Size;

        public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ)
        {
            m_Position = new Vector3Int(xMin, yMin, zMin);
            m_Size = new Vector3Int(sizeX, sizeY, sizeZ);
        }

        public int x { get { return m_Position.x; } set { m_Position.x = value; } }
        public int y { get { return m_Position.y; } set { m_Position.y = value; } }

        public Vector3Int min
        {
            get { return new Vector3Int(xMin, yMin, zMin); }
            set { xMin = value.x; yMin = value.y; zMin = value.z; }
        }

        public Vector3Int max
        {
            get { return new Vector3Int(xMax, yMax, zMax); }
            set { xMax = value.x; yMax = value.y; zMax = value.z; }
        }

        public int xMin
        {
            get { return Math.Min(m_Position.x, m_Position.x + m_Size.x); }
            set { int oldxmax = xMax; m_Position.x = value; m_Size.x = oldxmax - m_Position.x; }
        }

        public int yMin
        {
            get { return Math.Min(m_Position.y, m_Position.y + m_Size.y); }
            set { int oldymax = yMax; m_Position.y = value; m_Size.y = oldymax - m_Position.y; }
        }

        public int zMin
        {
            get { return Math.Min(m_Position.z, m_Position.z + m_Size.z); }
            set { int oldzmax = zMax; m_Position.z = value; m_Size.z = oldzmax - m_Position.z; }
        }

        public int xMax
        {
            get { return Math.Max(m_Position.x, m_Position.x + m_Size.x); }
            set { m_Size.x = value - m_Position.x; }
        }

        public int yMax
        {
            get { return Math.Max(m_Position.y, m_Position.y + m_Size.y); }
            set { m_Size.y = value - m_Position.y; }
        }

        public int zMax
        {
            get { return Math.Max(m_Position.z, m_Position.z + m_Size.z); }
            set { m_Size.z = value - m_Position.z; }
        }

        public bool Contains(Vector3Int position)
        {
            return position.x >= xMin && position.y >= yMin && position.z >= zMin
                && position.x < xMax && position.y < yMax && position.z < zMax;
        }

        public PositionEnumerator allPositionsWithin { get { return new PositionEnumerator(min, max); } }

        // Walks x fastest, then y, then z, from min up to (not including) max.
        public struct PositionEnumerator : IEnumerator<Vector3Int>
        {
            private readonly Vector3Int _min;
            private readonly Vector3Int _max;
            private Vector3Int _current;

            public PositionEnumerator(Vector3Int min, Vector3Int max)
            {
                _min = _current = min;
                _max = max;
                Reset();
            }

            public PositionEnumerator GetEnumerator() { return this; }

            public bool MoveNext()
            {
                if (_current.z >= _max.z || _current.y >= _max.y)
                    return false;

                _current.x++;
                if (_current.x >= _max.x)
                {
                    _current.x = _min.x;
                    if (_current.x >= _max.x)
                        return false;

                    _current.y++;
                    if (_current.y >= _max.y)
                    {
                        _current.y = _min.y;
                        _current.z++;
                        if (_current.z >= _max.z)
                            return false;
                    }
                }
                return true;
            }

            public void Reset()
            {
                _current = _min;
                _current.x--;
            }

            public Vector3Int Current { get { return _current; } }

            object IEnumerator.Current { get { return Current; } }

            void IDisposable.Dispose() {}
        }
    }
}
