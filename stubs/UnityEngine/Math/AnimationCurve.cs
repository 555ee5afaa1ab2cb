// Stand-in for the Unity engine: UnityEngine.AnimationCurve and UnityEngine.Keyframe.
// Written from the game's callers: a curve of keys evaluated as cubic Hermite segments between
// neighbouring keys, clamped outside the first and last key. AddKey(time, value) gives the key
// smooth automatic tangents (flat at the ends and at a peak or dip).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
		internal bool m_AutoTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
			m_AutoTangent = false;
		}
	}

	[Serializable]
	public class AnimationCurve
	{
		private readonly List<Keyframe> m_Keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
		}

		// 時刻順に並べたコピーを返す/受け取る
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set
			{
				m_Keys.Clear();
				if (value != null) m_Keys.AddRange(value);
				m_Keys.Sort((a, b) => a.time.CompareTo(b.time));
				UpdateAutoTangents();
			}
		}

		public int length { get { return m_Keys.Count; } }
		public Keyframe this[int index] { get { return m_Keys[index]; } }

		public int AddKey(float time, float value)
		{
			Keyframe k = new Keyframe(time, value);
			k.m_AutoTangent = true;
			return AddKey(k);
		}

		// 同じ時刻のキーがあれば追加せず -1
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
			if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
			m_Keys.Insert(i, key);
			UpdateAutoTangents();
			return i;
		}

		private void UpdateAutoTangents()
		{
			int n = m_Keys.Count;
			for (int i = 0; i < n; i++)
			{
				Keyframe k = m_Keys[i];
				if (!k.m_AutoTangent) continue;
				float tangent = 0f;
				if (i > 0 && i < n - 1)
				{
					Keyframe p = m_Keys[i - 1], q = m_Keys[i + 1];
					// 山・谷なら平ら、それ以外は前後のキーを結ぶ傾き
					if ((k.value - p.value) * (q.value - k.value) > 0f && q.time > p.time) tangent = (q.value - p.value) / (q.time - p.time);
				}
				k.inTangent = tangent;
				k.outTangent = tangent;
				m_Keys[i] = k;
			}
		}

		public float Evaluate(float time)
		{
			int n = m_Keys.Count;
			if (n == 0) return 0f;
			// Times outside the keys always clamp here; there is no preWrapMode or postWrapMode,
			// so Unity's Loop and PingPong wrapping cannot be chosen.
			if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
			if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
			// time を挟む区間を二分探索
			int lo = 0, hi = n - 1;
			while (hi - lo > 1)
			{
				int mid = (lo + hi) >> 1;
				if (m_Keys[mid].time <= time) lo = mid; else hi = mid;
			}
			Keyframe k0 = m_Keys[lo], k1 = m_Keys[hi];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			// 無限大の接線は段差(次のキーまで値を保つ)
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (time - k0.time) / dt;
			float s2 = s * s, s3 = s2 * s;
			float h00 = 2f * s3 - 3f * s2 + 1f;
			float h10 = s3 - 2f * s2 + s;
			float h01 = -2f * s3 + 3f * s2;
			float h11 = s3 - s2;
			return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
		}
	}
}
