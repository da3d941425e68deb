using System.Collections.Generic;

namespace QuabeRex.Utils
{
    /// <summary>
    /// Collection helpers of the game.
    /// </summary>
    public static class MTExtension
    {
        /// <summary>Puts the items in a random order (Fisher–Yates, with the engine's seedable Random).</summary>
        public static void RandomShuffle<T>(this IList<T> list)
        {
            if (list == null)
            {
                return;
            }
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }
    }
}
