// Stand-in for the Spine runtime (spine-csharp, namespace Spine): AnimationState, TrackEntry and the
// skeleton data they read. Written from the game's callers (SpineAniController, MapCharacterAction).
// No bones are posed: a track keeps its animation and time, and Complete fires when the time passes
// the animation's duration (each pass for a looping track). Durations come from the skeleton data;
// a name that the data does not hold is added with SkeletonData.DefaultDuration.
using System;
using System.Collections.Generic;

namespace Spine
{
	/// <summary>配列 Items をそのまま見せるリスト。Items.Length は要素数と同じに保つ。</summary>
	public class ExposedList<T>
	{
		public T[] Items = new T[0];

		public void Add(T item)
		{
			T[] next = new T[Items.Length + 1];
			Array.Copy(Items, next, Items.Length);
			next[Items.Length] = item;
			Items = next;
		}
	}

	/// <summary>アニメーション 1 本: 名前と長さ(秒)。</summary>
	public class Animation
	{
		private readonly string m_Name;
		private readonly float m_Duration;

		public Animation(string name, float duration)
		{
			if (name == null) throw new ArgumentNullException("name");
			m_Name = name;
			m_Duration = Math.Max(0f, duration);
		}

		public string Name { get { return m_Name; } }
		public float Duration { get { return m_Duration; } }
	}

	public class SkeletonData
	{
		/// <summary>データに無い名前を再生したときの長さ(秒)。Start やテストが変えてよい。</summary>
		public static float DefaultDuration = 1f;

		public ExposedList<Animation> animations = new ExposedList<Animation>();

		internal Animation FindAnimation(string name)
		{
			Animation[] items = animations.Items;
			for (int i = 0; i < items.Length; i++)
			{
				if (items[i] != null && items[i].Name == name) return items[i];
			}
			return null;
		}
	}

	public class AnimationStateData
	{
		private readonly SkeletonData m_SkeletonData;

		public AnimationStateData(SkeletonData skeletonData)
		{
			m_SkeletonData = skeletonData ?? new SkeletonData();
		}

		public SkeletonData SkeletonData { get { return m_SkeletonData; } }
	}

	/// <summary>トラック上で再生中のアニメーション。</summary>
	public class TrackEntry
	{
		internal Animation m_Animation;
		internal bool m_Loop;
		internal float m_TrackTime;
		internal int m_CompletedPasses;

		public Animation Animation { get { return m_Animation; } }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		/// <summary>アニメーションが最後まで進んだとき(ループは一周ごと)。</summary>
		public event TrackEntryDelegate Complete;

		private readonly AnimationStateData m_Data;
		private readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();
		private float m_TimeScale = 1f;

		public AnimationState(AnimationStateData data)
		{
			if (data == null) throw new ArgumentNullException("data");
			m_Data = data;
		}

		public AnimationStateData Data { get { return m_Data; } }

		public float TimeScale { get { return m_TimeScale; } set { m_TimeScale = value; } }

		/// <summary>トラックのアニメーションを差し替え、時間を 0 から始める。</summary>
		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			if (trackIndex < 0) throw new ArgumentOutOfRangeException("trackIndex");
			if (animationName == null) throw new ArgumentNullException("animationName");
			SkeletonData skeletonData = m_Data.SkeletonData;
			Animation animation = skeletonData.FindAnimation(animationName);
			if (animation == null)
			{
				animation = new Animation(animationName, SkeletonData.DefaultDuration);
				skeletonData.animations.Add(animation);
			}
			while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
			var entry = new TrackEntry { m_Animation = animation, m_Loop = loop };
			m_Tracks[trackIndex] = entry;
			return entry;
		}

		/// <summary>
		/// delta 秒(TimeScale 倍)進める。長さを過ぎたトラックの Complete は全トラックを進めた後に呼ぶので、
		/// ハンドラの中で SetAnimation してよい。
		/// </summary>
		public void Update(float delta)
		{
			List<TrackEntry> completed = null;
			float step = delta * m_TimeScale;
			for (int i = 0; i < m_Tracks.Count; i++)
			{
				TrackEntry entry = m_Tracks[i];
				if (entry == null) continue;
				entry.m_TrackTime += step;
				if (entry.m_TrackTime < 0f) entry.m_TrackTime = 0f;

				float duration = entry.m_Animation.Duration;
				bool passed;
				if (entry.m_Loop)
				{
					// 長さ 0 のループは周回を数えられないので Complete を出さない
					if (duration <= 0f) continue;
					int passes = (int)Math.Floor(entry.m_TrackTime / duration);
					passed = passes > entry.m_CompletedPasses;
					if (passed) entry.m_CompletedPasses = passes;
				}
				else
				{
					passed = entry.m_CompletedPasses == 0 && entry.m_TrackTime >= duration;
					if (passed) entry.m_CompletedPasses = 1;
				}
				if (passed)
				{
					if (completed == null) completed = new List<TrackEntry>();
					completed.Add(entry);
				}
			}

			if (completed == null) return;
			foreach (TrackEntry entry in completed)
			{
				TrackEntryDelegate handler = Complete;
				if (handler != null) handler(entry);
			}
		}
	}
}
