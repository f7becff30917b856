// Stand-in for UnityEngine's Random (part of the engine stand-in, see README).
using System;

namespace UnityEngine
{
    // One shared xorshift128 generator; seeded from the clock at start, InitState makes it repeatable.
    public static class Random
    {
        public struct State
        {
            internal uint s0;
            internal uint s1;
            internal uint s2;
            internal uint s3;
        }

        static State s_State;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            uint s = (uint)seed;
            s_State.s0 = s;
            s_State.s1 = s_State.s0 * 1812433253u + 1u;
            s_State.s2 = s_State.s1 * 1812433253u + 1u;
            s_State.s3 = s_State.s2 * 1812433253u + 1u;
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        // 0..1, both ends included.
        public static float value
        {
            get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; }
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // max is excluded (when min < max).
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            if (min < max)
            {
                return (int)(min + Next() % (uint)((long)max - min));
            }
            return (int)(min - Next() % (uint)((long)min - max));
        }
    }
}
