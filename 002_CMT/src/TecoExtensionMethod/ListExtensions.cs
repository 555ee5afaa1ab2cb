/*
 * Shuffles a List<T> in place (Fisher–Yates): going from the end down, slot i swaps with a
 * Unity-random slot 0..i; a null list is ignored.
 */
using System.Collections.Generic;

namespace TecoExtensionMethod
{
	public static class ListExtensions
	{
		/// <summary>その場で全体を混ぜる</summary>
		public static void Shuffle<T>(this List<T> list)
		{
			if (list == null) return;
			for (int i = list.Count - 1; i > 0; i--)
			{
				int j = UnityEngine.Random.Range(0, i + 1);
				T tmp = list[i];
				list[i] = list[j];
				list[j] = tmp;
			}
		}
	}
}
