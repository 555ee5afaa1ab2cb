// Stand-in for the "Altavia" vendor utility library (namespace Altavia): WeightingProbabilityUtil,
// a weighted random pick. Written from the game's caller (QuestionBoxGenerater). Uses the engine's
// UnityEngine.Random, so Random.InitState makes the picks repeatable.
using System;
using System.Collections.Generic;

namespace Altavia
{
	public static class WeightingProbabilityUtil
	{
		/// <summary>
		/// 重み weight(item) に比例した確率で 1 つ選び selected に入れる。重み 0 以下の要素は選ばれない。
		/// 候補が無い・重みの合計が 0 以下なら false を返し、selected はそのまま。
		/// </summary>
		public static bool Weight<T>(IList<T> candidates, Func<T, int> weight, ref T selected)
		{
			if (candidates == null || candidates.Count == 0 || weight == null)
			{
				return false;
			}

			long total = 0;
			var weights = new int[candidates.Count];
			for (int i = 0; i < candidates.Count; i++)
			{
				weights[i] = Math.Max(0, weight(candidates[i]));
				total += weights[i];
			}
			if (total <= 0)
			{
				return false;
			}

			// 0 以上 total 未満の数を引き、重みを順に引いていって 0 を割った要素
			long ticket = total <= int.MaxValue
				? UnityEngine.Random.Range(0, (int)total)
				: (long)(UnityEngine.Random.value * (total - 1));
			for (int i = 0; i < weights.Length; i++)
			{
				ticket -= weights[i];
				if (ticket < 0)
				{
					selected = candidates[i];
					return true;
				}
			}
			return false;
		}
	}
}
