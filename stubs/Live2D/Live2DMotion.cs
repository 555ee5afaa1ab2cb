// Stand-in for the Live2D Cubism 2 SDK for Unity core library (namespace live2d): Live2DMotion and
// MotionQueueManager. Written from the game's callers (Live2DModelActor). A motion is read from the
// .mtn text ("# comment", "$fps=30", "PARAM_ID=v0,v1,v2,..." one value per frame); its length is
// the longest curve's frame count / fps. The queue times motions on the frame loop's clock
// (UnityEngine.Time.time) and writes the curves' values, faded in and out, into the model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace live2d
{
	public class Live2DMotion
	{
		private float m_Fps = 30f;
		private readonly Dictionary<string, float[]> m_Curves = new Dictionary<string, float[]>();
		private int m_FrameCount;
		private bool m_Loop;
		private int m_FadeInMsec = 1000;
		private int m_FadeOutMsec = 1000;

		private Live2DMotion()
		{
		}

		public static Live2DMotion loadMotion(byte[] buf)
		{
			if (buf == null) throw new ArgumentNullException("buf");
			var motion = new Live2DMotion();
			string text = Encoding.UTF8.GetString(buf);
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line[0] == '#') continue;
				int eq = line.IndexOf('=');
				if (eq <= 0) continue;
				string key = line.Substring(0, eq).Trim();
				string value = line.Substring(eq + 1).Trim();
				if (key[0] == '$')
				{
					float f;
					if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) continue;
					switch (key)
					{
					case "$fps": if (f > 0f) motion.m_Fps = f; break;
					case "$fadein": motion.m_FadeInMsec = (int)f; break;
					case "$fadeout": motion.m_FadeOutMsec = (int)f; break;
					}
					continue;
				}
				var frames = new List<float>();
				foreach (string part in value.Split(','))
				{
					float f;
					if (float.TryParse(part.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out f)) frames.Add(f);
				}
				if (frames.Count == 0) continue;
				motion.m_Curves[key] = frames.ToArray();
				motion.m_FrameCount = Math.Max(motion.m_FrameCount, frames.Count);
			}
			return motion;
		}

		public void setLoop(bool loop) { m_Loop = loop; }
		public void setFadeIn(int fadeInMsec) { m_FadeInMsec = Math.Max(0, fadeInMsec); }
		public void setFadeOut(int fadeOutMsec) { m_FadeOutMsec = Math.Max(0, fadeOutMsec); }

		internal bool IsLoop { get { return m_Loop; } }
		internal int FadeInMsec { get { return m_FadeInMsec; } }
		internal int FadeOutMsec { get { return m_FadeOutMsec; } }

		/// <summary>1 周の長さ(ミリ秒)。</summary>
		internal long DurationMsec { get { return (long)Math.Round(m_FrameCount * 1000.0 / m_Fps); } }

		/// <summary>経過 msec の値を weight の割合でモデルに書く(フレーム間は直線補間)。</summary>
		internal void Apply(ALive2DModel model, long elapsedMsec, float weight)
		{
			if (m_FrameCount == 0 || weight <= 0f) return;
			double frame = elapsedMsec * m_Fps / 1000.0;
			if (m_Loop) frame %= m_FrameCount;
			foreach (KeyValuePair<string, float[]> curve in m_Curves)
			{
				float[] v = curve.Value;
				double pos = Math.Min(Math.Max(frame, 0.0), v.Length - 1);
				int i0 = (int)Math.Floor(pos);
				int i1 = Math.Min(i0 + 1, v.Length - 1);
				float t = (float)(pos - i0);
				float target = v[i0] + (v[i1] - v[i0]) * t;
				float current = model.GetParam(curve.Key, target);
				model.SetParam(curve.Key, current + (target - current) * Math.Min(weight, 1f));
			}
		}
	}

	public class MotionQueueManager
	{
		private class Entry
		{
			public int Id;
			public Live2DMotion Motion;
			public bool AutoDelete;
			public long StartMsec;
			public long FadeOutStartMsec = -1;   // -1: まだフェードアウトしていない
		}

		private static int s_NextId = 1;
		private readonly List<Entry> m_Entries = new List<Entry>();

		private static long NowMsec { get { return (long)Math.Round(Time.time * 1000.0); } }

		/// <summary>
		/// モーションを始め、番号を返す。再生中の他のモーションはフェードアウトに入る。
		/// </summary>
		public int startMotion(Live2DMotion motion, bool autoDelete)
		{
			if (motion == null) return -1;
			long now = NowMsec;
			foreach (Entry e in m_Entries)
			{
				if (e.FadeOutStartMsec < 0) e.FadeOutStartMsec = now;
			}
			var entry = new Entry { Id = s_NextId++, Motion = motion, AutoDelete = autoDelete, StartMsec = now };
			m_Entries.Add(entry);
			return entry.Id;
		}

		/// <summary>その番号のモーションが終わっていれば(または無ければ) true。</summary>
		public bool isFinished(int motionId)
		{
			Entry e = m_Entries.Find(x => x.Id == motionId);
			return e == null || IsDone(e, NowMsec);
		}

		/// <summary>再生中のモーションの値をモデルに書き、終わったものを外す。何か書いたら true。</summary>
		public bool updateParam(ALive2DModel model)
		{
			if (model == null) return false;
			long now = NowMsec;
			bool updated = false;
			for (int i = 0; i < m_Entries.Count; i++)
			{
				Entry e = m_Entries[i];
				if (IsDone(e, now))
				{
					if (e.AutoDelete)
					{
						m_Entries.RemoveAt(i);
						i--;
					}
					continue;
				}
				e.Motion.Apply(model, now - e.StartMsec, Weight(e, now));
				updated = true;
			}
			return updated;
		}

		public void stopAllMotions()
		{
			m_Entries.Clear();
		}

		private static bool IsDone(Entry e, long now)
		{
			if (e.FadeOutStartMsec >= 0 && now - e.FadeOutStartMsec >= e.Motion.FadeOutMsec) return true;
			return !e.Motion.IsLoop && now - e.StartMsec >= e.Motion.DurationMsec;
		}

		private static float Weight(Entry e, long now)
		{
			float w = 1f;
			int fadeIn = e.Motion.FadeInMsec;
			if (fadeIn > 0) w = Math.Min(1f, (now - e.StartMsec) / (float)fadeIn);
			if (e.FadeOutStartMsec >= 0)
			{
				int fadeOut = e.Motion.FadeOutMsec;
				w *= fadeOut > 0 ? Math.Max(0f, 1f - (now - e.FadeOutStartMsec) / (float)fadeOut) : 0f;
			}
			return w;
		}
	}
}
