// Stand-in for the Unity engine's Random: a seedable xorshift128 generator, so runs repeat exactly for a given seed.
using System;

namespace UnityEngine
{
    /// <summary>The global random generator. Starts as if InitState(0) had been called.</summary>
    public static class Random
    {
        static uint s_X, s_Y, s_Z, s_W;

        static Random()
        {
            InitState(0);
        }

        /// <summary>Restarts the sequence from seed.</summary>
        public static void InitState(int seed)
        {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (NextUInt() & 0x7FFFFFu) / 8388607f; }
        }

        /// <summary>A number in [min, max], both ends included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An integer in [min, max) (max excluded); min when they are equal.</summary>
        public static int Range(int min, int max)
        {
            if (min == max)
            {
                return min;
            }
            long span = (long)max - min;
            long offset = (long)(NextUInt() % (ulong)Math.Abs(span));
            return (int)(span > 0 ? min + offset : min - offset);
        }

        /// <summary>A point inside or on a sphere of radius 1.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f);
                    if (p.sqrMagnitude <= 1f)
                    {
                        return p;
                    }
                }
            }
        }

        static uint NextUInt()
        {
            uint t = s_X ^ (s_X << 11);
            s_X = s_Y;
            s_Y = s_Z;
            s_Z = s_W;
            s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
            return s_W;
        }
    }
}
