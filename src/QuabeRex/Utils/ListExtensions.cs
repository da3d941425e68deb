using System.Collections.Generic;

namespace QuabeRex.Utils
{
    /// <summary>
    /// List helpers used where order does not matter.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Removes the item by moving the last element into its slot; the order of the list is not kept.
        /// </summary>
        public static void FastRemove<T>(this List<T> list, T item)
        {
            int index = list.IndexOf(item);
            if (index >= 0)
            {
                // The last element overwrites the found slot, so removal costs O(1) instead of
                // shifting; a one-item list copies onto itself first.
                list[index] = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
        }
    }
}
