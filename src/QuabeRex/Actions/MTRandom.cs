using System.Collections.Generic;

namespace QuabeRex.Actions
{
    /// <summary>
    /// Random draws for the game, taken from UnityEngine.Random so that a run seeded through it
    /// repeats. GetRandomInt includes its maximum; Next excludes it, as System.Random does.
    /// </summary>
    public static class MTRandom
    {
        public static int GetRandomInt(int min, int max)
        {
            return UnityEngine.Random.Range(min, max + 1);
        }

        public static float GetRandomFloat(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        public static int Next(int max)
        {
            return UnityEngine.Random.Range(0, max);
        }

        public static int Next(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>A number in 0..1, 1 excluded.</summary>
        public static double NextDouble()
        {
            double value = UnityEngine.Random.value;
            return value >= 1d ? 0d : value;
        }

        /// <summary>A shuffled copy of the array.</summary>
        public static T[] GetRandomArray<T>(T[] items)
        {
            T[] copy = (T[])items.Clone();
            Shuffle(copy);
            return copy;
        }

        /// <summary>A shuffled copy of the list.</summary>
        public static List<T> GetRandomList<T>(List<T> items)
        {
            List<T> copy = new List<T>(items);
            Shuffle(copy);
            return copy;
        }

        private static void Shuffle<T>(IList<T> items)
        {
            for (int i = items.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = items[i];
                items[i] = items[j];
                items[j] = temp;
            }
        }
    }
}
