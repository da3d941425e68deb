/*
 * Shuffles any IList in place by Fisher–Yates using Unity's random generator; lists with fewer
 * than two items stay unchanged.
 */
namespace UnMatch
{
	using System.Collections.Generic;

	public static class IListExtensions
	{
		public static void Shuffle<T> (this IList<T> ts)
		{
			int count = ts.Count;
			int last = count - 1;
			for (int i = 0; i < last; ++i) {
				int swapIndex = UnityEngine.Random.Range (i, count);
				T temp = ts [i];
				ts [i] = ts [swapIndex];
				ts [swapIndex] = temp;
			}
		}
	}
}
