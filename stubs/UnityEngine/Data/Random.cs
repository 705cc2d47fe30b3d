// Stand-in for Unity's Random: a seeded System.Random with Unity's ranges (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();
        static int currentSeed;

        public static void InitState(int seed)
        {
            currentSeed = seed;
            // For the same seed the numbers differ from Unity's, whose generator is
            // xorshift-based. NextDouble never returns 1, so value and float Range never reach
            // their maximum, which Unity's can.
            rng = new System.Random(seed);
        }

        [Obsolete("Use InitState")]
        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        static float Next01() { return (float)rng.NextDouble(); }

        public static float value { get { return Next01(); } }

        public static float Range(float min, float max) { return min + (max - min) * Next01(); }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max > min) return min + (int)(rng.NextDouble() * ((long)max - min));
            return max + 1 + (int)(rng.NextDouble() * ((long)min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Next01() * 2f * Mathf.PI;
                float r = Mathf.Sqrt(Next01());
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Next01() * 2f * Mathf.PI;
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(Next01(), 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get
            {
                float u1 = Next01(), u2 = Next01() * 2f * Mathf.PI, u3 = Next01() * 2f * Mathf.PI;
                float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
            }
        }
    }
}
