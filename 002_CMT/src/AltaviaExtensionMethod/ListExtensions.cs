/*
 * Shuffles the first part of a list in place with a Fisher–Yates pass that uses Unity's random
 * generator.
 */
using System.Collections.Generic;

namespace AltaviaExtensionMethod
{
	public static class ListExtensions
	{
		/// <summary>先頭 count 個 (リストより多ければ全部) を混ぜる</summary>
		public static void Shuffle<T>(this List<T> list, int count)
		{
			if (list == null) return;
			// A zero, negative or one-element count leaves the list unchanged.
			int n = count < list.Count ? count : list.Count;
			for (int i = n - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
