// Stands in for Unity's UnityEngine.AnimationCurve and UnityEngine.Keyframe.
// Evaluate is linear between keys and clamped at the first and last key.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The keys are kept sorted by time, and Evaluate interpolates straight between neighbours.
    /// Unity's curve follows the keys' tangents instead, so only linear shapes match.
    /// </summary>
    public struct Keyframe
    {
        private float m_Time;
        private float m_Value;

        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
        }

        public float time { get { return m_Time; } set { m_Time = value; } }
        public float value { get { return m_Value; } set { m_Value = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys.Clear();
                if (value != null)
                    m_Keys.AddRange(value);
                m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
                return 0f;
            if (time <= m_Keys[0].time)
                return m_Keys[0].value;
            if (time >= m_Keys[count - 1].time)
                return m_Keys[count - 1].value;
            int i = 1;
            while (m_Keys[i].time < time)
                i++;
            Keyframe a = m_Keys[i - 1];
            Keyframe b = m_Keys[i];
            float span = b.time - a.time;
            if (span <= 0f)
                return b.value;
            return a.value + (b.value - a.value) * ((time - a.time) / span);
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
