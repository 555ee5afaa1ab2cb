// Stand-in for the Unity engine: UnityEngine.Random, the engine's own random generator (xorshift128).
// Written from the game's callers: Range(int, int) excludes max, Range(float, float) and value
// include max (value can be exactly 1.0). InitState makes a sequence repeatable.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static uint s_X, s_Y, s_Z, s_W;
		private static readonly object s_Lock = new object();

		static Random() { InitState(Environment.TickCount ^ (int)DateTime.UtcNow.Ticks); }

		public static void InitState(int seed)
		{
			lock (s_Lock)
			{
				// 種から4つの状態語を作る(線形合同)
				s_X = (uint)seed;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
				if ((s_X | s_Y | s_Z | s_W) == 0u) s_W = 1u;
			}
		}

		private static uint Next()
		{
			lock (s_Lock)
			{
				uint t = s_X ^ (s_X << 11);
				s_X = s_Y; s_Y = s_Z; s_Z = s_W;
				s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
				return s_W;
			}
		}

		// 0.0 以上 1.0 以下
		public static float value { get { return (Next() & 0x7FFFFFu) / (float)0x7FFFFF; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min 以上 max 未満(max < min なら max より大きく min 以下)
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return (int)(min + (long)(Next() % (uint)((long)max - min)));
			return (int)(min - (long)(Next() % (uint)((long)min - max)));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
