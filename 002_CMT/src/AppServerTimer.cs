/*
 * Keeps a running server clock by adding the app's real elapsed time to the last date it was
 * given. The lazily created singleton starts from the device's local time and registers itself
 * with TimerSetting. UpdateServerDate resets both the date and the elapsed-time baseline.
 */
using UnityEngine;
using System;

public class AppServerTimer : SimpleTimer
{
	private static AppServerTimer instance = null;
	public static AppServerTimer Instance {
		get { 
			if(instance == null) {
				instance = new AppServerTimer();
				instance.IsPlayingOnSuspend = true;
				instance.Play(0f);
			}
			return instance;
		}
	}
	
	private DateTime m_ServerDate = DateUtils.UNIX_EPOCH;

	public override void Play( float seconds )
	{
		m_ServerDate = DateTime.Now;
		m_OldTimeSinceStartUp = Time.realtimeSinceStartup;
		m_IsPlay = true;

		TimerSetting.AddTimer(this);
	}

	public override void Stop()
	{
		if (!m_IsPlay) return;

		m_IsPlay = false;
		TimerSetting.RemoveTimer(this);
	}

	public void UpdateServerDate(DateTime date)
	{
		m_ServerDate = date;
		m_OldTimeSinceStartUp = Time.realtimeSinceStartup;
	}

	public override void Resume()
	{
		// Unlike the base Resume, the baseline is kept, so the time spent paused is added to the
		// date on the next Execute.
		if (!m_IsPause) return;
		m_IsPause = false;
	}

	public override void Execute(float totalTimeSinceStartUp)
	{
		if (!m_IsPlay) return;

		if (m_OldTimeSinceStartUp <= 0.0f)
		{
			m_OldTimeSinceStartUp = totalTimeSinceStartUp;
		}

		if (IsPausing) return;

		float limitSecond = totalTimeSinceStartUp - m_OldTimeSinceStartUp;
		if (limitSecond > 0.0f)
		{
			//UnityのTime.realtimeSinceStartupの値が
			//499999999.253992ceconds.のように小さい値になることがあるので
			//秒を切り捨てて加算する
			int addSec = Mathf.FloorToInt(totalTimeSinceStartUp - m_OldTimeSinceStartUp);
			// Example: 2.75 seconds since the last update adds 2 seconds and 750 milliseconds.
			int addMilliSec = (int)((limitSecond - (float)addSec) * 1000f);
			m_ServerDate = m_ServerDate + new TimeSpan(0, 0, 0, addSec, addMilliSec) ;
			m_OldTimeSinceStartUp = totalTimeSinceStartUp;
		}
	}

	protected override void OnFinish()
	{
		// nop
	}

	public DateTime GetServerDate()
	{
		return m_ServerDate;
	}
}
