namespace QuabeRex.Utils
{
    public static class MathUtil
    {
        /// <summary>value held within min..max.</summary>
        public static double Between(double min, double max, double value)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// A random index, each index drawn with a chance in proportion to its weight (draws from
        /// UnityEngine.Random, so a seeded run repeats). All weights zero gives -1.
        /// </summary>
        public static int RandomByWeight(int[] weights)
        {
            int total = 0;
            for (int i = 0; i < weights.Length; i++)
            {
                total += weights[i];
            }
            if (total <= 0)
            {
                return -1;
            }
            int roll = UnityEngine.Random.Range(0, total);
            for (int i = 0; i < weights.Length; i++)
            {
                if (roll < weights[i])
                {
                    return i;
                }
                roll -= weights[i];
            }
            return weights.Length - 1;
        }
    }
}
