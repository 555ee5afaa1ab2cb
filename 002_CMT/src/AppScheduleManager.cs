/*
 * Runs a 15-minute tick that is aligned to a daily change time, and fires the callbacks registered
 * for each interval. StartSchedule reads the date from AppServerTimer and sets the counter to the
 * number of whole units since the last change time. It then plays a SimpleTimer for the rest of
 * the current unit. Each time that timer stops, OnScheduleExecute advances the counter, runs every
 * list whose interval divides it, and replays the timer for a full unit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AppScheduleManager : SingletonMonoBehaviour<AppScheduleManager>
{
	// 定義
	public enum ScheduleTime
	{
		/// <summary>
		/// With SCHEDULE_BASE_MINUTES at 15, each value counts quarter hours: 1 = 15 min, 96 = one
		/// day.
		/// </summary>
		Minute_15	= ((1 == SCHEDULE_BASE_MINUTES) ? 1: ((15 / SCHEDULE_BASE_MINUTES) + (15 % SCHEDULE_BASE_MINUTES))),		// 15分タイム
		Minute_30	= ((1 == SCHEDULE_BASE_MINUTES) ? 2: ((30 / SCHEDULE_BASE_MINUTES) + (30 % SCHEDULE_BASE_MINUTES))),		// 30分タイム

		Hour_1		= ((1 == SCHEDULE_BASE_MINUTES) ? 4: ((60 / SCHEDULE_BASE_MINUTES) + (60 % SCHEDULE_BASE_MINUTES))),		// 1時間タイム
		Hour_2		= ((1 == SCHEDULE_BASE_MINUTES) ? 8: ((60 * 2 / SCHEDULE_BASE_MINUTES) + (60 * 2 % SCHEDULE_BASE_MINUTES))),		// 2時間タイム
		Hour_4		= ((1 == SCHEDULE_BASE_MINUTES) ? 16: ((60 * 4 / SCHEDULE_BASE_MINUTES) + (60 * 4 % SCHEDULE_BASE_MINUTES))),		// 4時間タイム
		Hour_6		= ((1 == SCHEDULE_BASE_MINUTES) ? 24: ((60 * 6 / SCHEDULE_BASE_MINUTES) + (60 * 6 % SCHEDULE_BASE_MINUTES))),		// 6時間タイム
		Hour_12		= ((1 == SCHEDULE_BASE_MINUTES) ? 48: ((60 * 12 / SCHEDULE_BASE_MINUTES) + (60 * 12 % SCHEDULE_BASE_MINUTES))),	// 12時間タイム(AppChangeHourを基準とする)
		Day			= ((1 == SCHEDULE_BASE_MINUTES) ? 96: ((60 * 24 / SCHEDULE_BASE_MINUTES) + (60 * 24 % SCHEDULE_BASE_MINUTES))),	// 1日タイム(AppChangeHourを基準とする)
	}
	// 定数
	private const int SCHEDULE_BASE_MINUTES = 15;					// スケジュールの基準となる単位を{x}分とする
    private const float SCHEDULE_BASE_SECONDS = SCHEDULE_BASE_MINUTES * 60f;	// x分

	// 変数
	private int m_ScheduleCounter;

	private int m_AppChangeHour;
	private int m_AppChangeMinute;
	public int AppChangeHour { get { return this.m_AppChangeHour; } }
	public int AppChangeMinute { get { return this.m_AppChangeMinute; } }

	private SimpleTimer m_ScheduleTimer = new SimpleTimer();
	private Dictionary<int, List<Action>> m_CallbackDictionary = new Dictionary<int, List<Action>>();

	protected override void Initialize()
	{
		this.m_AppChangeHour = 0;
		this.m_AppChangeMinute = 0;

		// Time spent suspended still counts toward the next tick.
		this.m_ScheduleTimer.IsPlayingOnSuspend = true;
		this.m_ScheduleTimer.OnStopEvent = this.OnScheduleExecute;	// コールバックを登録
	}

	protected override void Release()
	{
		// Cleared before Stop, because Stop invokes OnStopEvent and would otherwise run one more
		// schedule tick during release.
		this.m_ScheduleTimer.OnStopEvent = null;
		this.m_ScheduleTimer.Stop();
		this.m_CallbackDictionary.Clear();
	}

	public void AddScheduleEvent(ScheduleTime sc, Action callback)
	{
		if (callback == null) return;

		int timeKey = (int)sc;
		if (!m_CallbackDictionary.ContainsKey(timeKey))
		{
			m_CallbackDictionary.Add(timeKey, new List<Action>());
		}

		// Registering the same delegate again for the same interval is ignored, so it fires once
		// per matching tick.
		if (!m_CallbackDictionary[timeKey].Contains(callback))
		{
			m_CallbackDictionary[timeKey].Add(callback);
		}
	}

	public void StartSchedule(int hour, int minute)
	{
		this.m_AppChangeHour = hour;
		this.m_AppChangeMinute = minute;

		DateTime serverDate = AppServerTimer.Instance.GetServerDate();
		var standardTime = new DateTime(serverDate.Year, serverDate.Month, serverDate.Day, hour, minute, 0);
		// If today's change time has not passed yet, counting starts from yesterday's, so elapsed
		// time is measured from the latest change time.
		if (!DateUtils.IsPastTime(standardTime, serverDate))
		{
            standardTime = standardTime.AddDays(-1);
		}
		TimeSpan elapsedTime = serverDate - standardTime;
		// Example: change time 05:00 and server time 13:07 give 487 elapsed minutes, counter 32,
		// and a first timer of 900 - 420 = 480 seconds.
		int elapsedMinutes = (int)elapsedTime.TotalMinutes;

		this.m_ScheduleCounter = (elapsedMinutes / SCHEDULE_BASE_MINUTES) % 96;
		// The first tick fires when the current base unit ends, so later ticks align with the
		// change time.
		this.m_ScheduleTimer.Play(SCHEDULE_BASE_SECONDS - (elapsedMinutes % SCHEDULE_BASE_MINUTES) * 60f);
	}

	private void OnScheduleExecute()
	{
		this.m_ScheduleCounter++;

		//リセット
		if (m_ScheduleCounter >= 96)
		{
			m_ScheduleCounter = 0;
		}

		// At counter 0 every interval divides it, so all lists including Day fire; at 48 all fire
		// except Day; at 6 only Minute_15 and Minute_30 fire.
		foreach (object enumValue in Enum.GetValues(typeof(ScheduleTime)))
		{
			int key = (int)enumValue;
			// 対象外のタイマー値のとき
			if (key != 0 && m_ScheduleCounter % key != 0)
			{
				continue;
			}

			// 指定の時間のリスナーを起動
			if (m_CallbackDictionary.ContainsKey(key) && m_CallbackDictionary[key] != null)
			{
				// The count is read once, so callbacks added to this list during the loop first
				// run on a later tick.
				for (int i = 0, n = m_CallbackDictionary[key].Count; i < n; ++i)
				{
					m_CallbackDictionary[key][i]();
				}
			}
		}

		// スケージュルの基準となる単位分のイベントの起動
		this.m_ScheduleTimer.Play(SCHEDULE_BASE_SECONDS);
	}
}
