// Stand-in for UnityEngine's AnimationCurve (part of the engine stand-in, see README).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // Keys kept sorted by time; between two keys the value is the cubic Hermite of their values and
    // tangents (an infinite tangent holds the left value). Outside the keys the end values hold.
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set
            {
                m_Keys.Clear();
                if (value != null)
                {
                    m_Keys.AddRange(value);
                }
                Sort();
            }
        }

        void Sort()
        {
            // Stable, so keys at equal times keep their order.
            List<Keyframe> sorted = new List<Keyframe>(m_Keys);
            m_Keys.Clear();
            foreach (Keyframe k in sorted)
            {
                int i = m_Keys.Count;
                while (i > 0 && m_Keys[i - 1].time > k.time)
                {
                    i--;
                }
                m_Keys.Insert(i, k);
            }
        }

        /// <summary>
        /// No preWrapMode or postWrapMode here: before the first key and after the last the end
        /// values always hold, as with Unity's default clamp, and key weights are never used.
        /// </summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0)
            {
                return 0f;
            }
            if (time <= m_Keys[0].time)
            {
                return m_Keys[0].value;
            }
            if (time >= m_Keys[n - 1].time)
            {
                return m_Keys[n - 1].value;
            }
            int i = 0;
            while (i < n - 2 && time >= m_Keys[i + 1].time)
            {
                i++;
            }
            Keyframe k0 = m_Keys[i];
            Keyframe k1 = m_Keys[i + 1];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }
            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }

        public override bool Equals(object o)
        {
            return Equals(o as AnimationCurve);
        }

        public bool Equals(AnimationCurve other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (other.m_Keys.Count != m_Keys.Count)
            {
                return false;
            }
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (!m_Keys[i].Equals(other.m_Keys[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            int h = 17;
            foreach (Keyframe k in m_Keys)
            {
                h = h * 31 + k.GetHashCode();
            }
            return h;
        }
    }
}
