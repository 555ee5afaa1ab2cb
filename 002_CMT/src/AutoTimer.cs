/*
 * Drives timed callbacks from one Unity Update loop over a list of entries. Each entry adds
 * deltaTime and gets its per-frame callback; when it reaches its duration it calls onEnd once and
 * is flagged, and flagged entries are removed after the loop. DeleteMethod only sets the flag, so
 * callbacks can call it without disturbing the loop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレームごとに回る時間処理。AddDelay は秒後に一度、AddUpdate は秒の間毎フレーム呼ぶ
/// (進み具合 0..1 を渡す形もある) 。戻り値の id で DeleteMethod すると止まる。
/// </summary>
public class AutoTimer : StaticMonoBehaviour<AutoTimer>
{
	private class Entry
	{
		public int id;
		public float duration;
		public float elapsed;
		public Action onUpdate;
		public Action<float> onUpdateRate;
		public Action onEnd;
		public bool isDeleted;
	}

	private readonly List<Entry> m_Entries = new List<Entry>();
	private int m_NextId = 1;

	/// <summary>seconds 秒後に action を一度呼ぶ</summary>
	public int AddDelay(float seconds, Action action)
	{
		// A duration of zero or less still waits for the next Update, which fires it at once.
		return AddEntry(new Entry { duration = seconds, onEnd = action });
	}

	/// <summary>seconds 秒の間、毎フレーム update を呼ぶ</summary>
	public int AddUpdate(float seconds, Action update)
	{
		return AddEntry(new Entry { duration = seconds, onUpdate = update });
	}

	/// <summary>seconds 秒の間、毎フレーム update(進み具合 0..1) を呼び、終わりに onEnd を呼ぶ</summary>
	public int AddUpdate(float seconds, Action<float> update, Action onEnd)
	{
		return AddEntry(new Entry { duration = seconds, onUpdateRate = update, onEnd = onEnd });
	}

	public void DeleteMethod(int id)
	{
		for (int i = 0; i < m_Entries.Count; i++)
		{
			if (m_Entries[i].id == id) m_Entries[i].isDeleted = true;
		}
	}

	private int AddEntry(Entry entry)
	{
		entry.id = m_NextId++;
		m_Entries.Add(entry);
		return entry.id;
	}

	private void Update()
	{
		float delta = Time.deltaTime;
		// 呼び出し中に足されたものは次のフレームから
		for (int i = 0, count = m_Entries.Count; i < count; i++)
		{
			Entry entry = m_Entries[i];
			if (entry.isDeleted) continue;
			// The first frame counts too: with a 0.5 duration and 0.2-second frames, update runs
			// on frames 1 to 3, and onEnd follows on frame 3 (0.6 ≥ 0.5).
			entry.elapsed += delta;
			bool isEnd = entry.elapsed >= entry.duration;
			try
			{
				if (entry.onUpdate != null) entry.onUpdate();
				if (entry.onUpdateRate != null)
				{
					// Durations of zero or less report 1, so there is no division by zero;
					// overshoot is clamped to 1.
					entry.onUpdateRate(entry.duration > 0f ? Mathf.Clamp01(entry.elapsed / entry.duration) : 1f);
				}
				// The flag is checked again so onEnd is skipped if the update callback deleted its
				// own entry.
				if (isEnd && !entry.isDeleted)
				{
					entry.isDeleted = true;
					if (entry.onEnd != null) entry.onEnd();
				}
			}
			catch (Exception e)
			{
				// A callback that throws ends its entry, so it is not retried on the next frame.
				entry.isDeleted = true;
				Debug.LogException(e);
			}
			if (isEnd) entry.isDeleted = true;
		}
		m_Entries.RemoveAll(e => e.isDeleted);
	}
}
