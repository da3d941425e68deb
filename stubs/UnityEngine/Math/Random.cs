// Stand-in for UnityEngine.Random: a seedable xorshift128 generator. It starts from a fixed seed so that runs repeat.
namespace UnityEngine
{
    public static class Random
    {
        static uint s_X, s_Y, s_Z, s_W;

        static Random() { InitState(0); }

        public static void InitState(int seed)
        {
            s_X = (uint)seed;
            s_Y = s_X * 1812433253u + 1u;
            s_Z = s_Y * 1812433253u + 1u;
            s_W = s_Z * 1812433253u + 1u;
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

        // In [0, 1], both ends included.
        public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

        // Both ends included.
        public static float Range(float min, float max) { return min + (max - min) * value; }

        // max excluded; min when the two are equal.
        public static int Range(int min, int max)
        {
            if (min < max) return min + (int)(NextUInt() % (uint)(max - min));
            if (min > max) return min - (int)(NextUInt() % (uint)(min - max));
            return min;
        }

        // Uniform in the ball of radius 1: a uniform direction, and a radius that fills the volume evenly.
        public static Vector3 insideUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                Vector3 direction = new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
                return direction * Mathf.Pow(value, 1f / 3f);
            }
        }
    }
}
