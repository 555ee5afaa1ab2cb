/*
 * A countdown timer that is advanced from outside through Execute, which receives a running total
 * of seconds since startup. Play registers the timer with TimerSetting and clears the baseline, so
 * the first Execute only records the current time. Later calls subtract the difference from the
 * remaining time and add it to the elapsed time. When the remaining time reaches zero, OnFinish
 * calls Stop, which unregisters the timer and invokes OnStopEvent; otherwise OnUpdateEvent runs.
 * Pause and suspension halt the counting, and the resume calls reset the baseline when counting
 * had stopped.
 */
using UnityEngine;
using System;

/// <summary>
/// Executeを通知するインターフェイスを用意した単純タイマー
/// </summary>
public class SimpleTimer : IAppExecuteListNode
{
	public const string APP_TIMER_HMS_FORMAT = "{0:D2}:{1:D2}:{2:D2}";
	public const string APP_TIMER_MS_FORMAT = "{0:D2}:{1:D2}";
	public bool IsPlayingOnSuspend;			//< アプリSuspend中でもタイマーを動かすかどうか
	public Action<SimpleTimer> OnUpdateEvent;	//< Updateコールバック TM:	Timerメソッド内で削除すると落ちる通知であることに注意
	public Action OnStopEvent;	//< Stopコールバック TM:	Timerメソッド内で削除すると落ちる通知であることに注意

	protected float m_TimerSeconds;	//< タイマー秒数 残り・経過 タイマー破棄時は0固定
	protected float m_ElapsedSeconds;	//< タイマー秒数 経過 Playメソッドで0クリア
	protected float m_OldTimeSinceStartUp;
	protected bool m_IsPlay;
	protected bool m_IsPause;
	protected bool m_IsSuspend;

	private int m_ListIndex = -1;
	//---------------------------------------------------------------------

    //< タイマー残り秒数
    public float RemainingSeconds
	{
		get { return m_TimerSeconds; }
	}

	//-------------------------------------------------------

	//< 経過秒数
	public float ElapsedSeconds
	{
		get { return m_ElapsedSeconds; }
	}

	//-------------------------------------------------------

	/// <summary>
	/// [Read-Only]経過率
	/// </summary>
	public float ElapsedRate
	{
		get
		{
			// Example: after Play(10) and 4 seconds, remaining 6 and elapsed 4 give 0.4; a
			// finished or overshot timer reports 1.
			if (m_TimerSeconds <= 0f) return 1f;
			if (m_ElapsedSeconds <= 0f) return 0f;
			return m_ElapsedSeconds / (m_TimerSeconds + m_ElapsedSeconds);
		}
	}
	public bool IsPausing
	{
		get { return m_IsPause || (m_IsSuspend && !IsPlayingOnSuspend) ; }
	}
	/// <summary>
	/// [Read-Only]再生中プロパティ
	/// IStartupQueueリストに入っているかどうかのフラグと同義
	/// </summary>
	public bool IsPlaying
	{
		get { return m_IsPlay; }
	}

	//-------------------------------------------------------

	protected virtual void Delete()
	{
		TimerSetting.RemoveTimer(this);
		OnUpdateEvent = null;
		OnStopEvent = null;
	}

	//-------------------------------------------------------

	/// <summary>
	/// 再生
	/// </summary>
	/// <param name="seconds">秒数</param>
	public virtual void Play(float seconds) {
		m_TimerSeconds = seconds;
		m_ElapsedSeconds = 0f;
      	m_OldTimeSinceStartUp = 0f;
		m_IsPlay = true;
		m_IsPause = false;
		TimerSetting.AddTimer(this);
	}
	/// <summary>
	/// タイマー時間とElapsed時間を入れ替える
	/// IsPlaying=trueのときに呼ぶことを想定するのでStop→Resume処理などは実装していない.
	/// </summary>
	public virtual void ReverseTime() {
		var temp = m_ElapsedSeconds;
		m_ElapsedSeconds = m_TimerSeconds;
		m_TimerSeconds = temp;
	}

	/// <summary>
	/// 停止
	/// </summary>
	public virtual void Stop()
	{
		if (!m_IsPlay) return;

		m_IsPlay = false;
		TimerSetting.RemoveTimer(this);

		if(OnStopEvent != null) {
			OnStopEvent();
		}
	}

	/// <summary>
	/// 時間追加
	/// </summary>
	/// <param name="seconds">秒数</param>
	public virtual void AddTime(float seconds)
	{
		// A stopped timer is started fresh with the given seconds instead of being extended.
		if (!m_IsPlay)
		{
			Play(seconds);
			return;
		}
		m_TimerSeconds += seconds;
		return;
	}

	/// <summary>
	/// Suspend前にされる
	/// </summary>
	public virtual void AppSuspend()
	{
		if (m_IsSuspend) return;
		m_IsSuspend = true;
	}

	/// <summary>
	/// Resume直後にされる
	/// </summary>
	public virtual void AppResume()
	{
		if (!m_IsSuspend) return;
		m_IsSuspend = false;
		if(!IsPlayingOnSuspend)
		{
			// Only a timer that stopped counting during suspension drops its baseline. One that
			// kept playing keeps its baseline, so the whole suspended gap is counted on the next
			// Execute.
			m_OldTimeSinceStartUp = 0f;
		}
	}

	/// <summary>
	/// Pause
	/// </summary>
	public virtual void Pause() {
		if(m_IsPause) return;
		m_IsPause = true;
	}
	/// <summary>
	/// Resume
	/// </summary>
	public virtual void Resume() {
		if(!m_IsPause) return;
		m_IsPause = false;
		m_OldTimeSinceStartUp = 0f;
	}

	/// <summary>
	/// 終了時
	/// </summary>
	protected virtual void OnFinish()
	{
		Stop();
	}

	/// <summary>
	/// Unityの更新処理
	/// </summary>
	/// <param name="totalTimeSinceStartUp">起動してからの時間</param>
	public virtual void Execute(float totalTimeSinceStartUp)
	{
		if (!m_IsPlay) return;

		// A baseline of zero or less marks it as unset after Play, Resume or AppResume, so that
		// call adds no time.
		if (m_OldTimeSinceStartUp <= 0.0f)
		{
			m_OldTimeSinceStartUp = totalTimeSinceStartUp;
		}

		if (IsPausing) return;

		float limitSecond = totalTimeSinceStartUp - m_OldTimeSinceStartUp;
		// Remaining time can end below zero when a large gap arrives in one call; it is not
		// clamped.
		m_TimerSeconds -= limitSecond;
		m_ElapsedSeconds += limitSecond;
		m_OldTimeSinceStartUp = totalTimeSinceStartUp ;

		if (m_TimerSeconds <= 0.0f)
		{
			OnFinish();
		}else if(OnUpdateEvent != null)
		{
			OnUpdateEvent(this);
		}
	}

	/// <summary>
	/// タイマー表示用文字取得
	/// </summary>
	public virtual string GetRemainingSecondsText(bool onHour = true)
	{
		// Fractions are truncated. Example: 3725.9 seconds gives 01:02:05. With onHour false, 125
		// seconds gives 02:05, but any time of an hour or more still uses the hour format with
		// days folded in, so 90000 seconds gives 25:00:00.
		TimeSpan time = new TimeSpan(0,0,(int)RemainingSeconds);
		if(onHour || time.Hours > 0 || time.Days > 0)
		{
			return string.Format(APP_TIMER_HMS_FORMAT ,time.Days*24+time.Hours,time.Minutes,time.Seconds);
		}else
		{
			return string.Format(APP_TIMER_MS_FORMAT ,(time.Days*24+time.Hours)*60+time.Minutes,time.Seconds);
		}
	}

	//-------------------------------------------------------

	/// <summary>
	/// タイマー表示用文字取得
	/// </summary>
	public virtual void OutputRemainingSeconds(out int hours,out int minutes,out int seconds)
	{
		TimeSpan time = new TimeSpan(0,0,(int)RemainingSeconds);
		// Days are folded into hours the same way, so 90000 seconds yields 25, 0, 0.
		hours = time.Days*24+time.Hours;
		minutes = time.Minutes;
		seconds = time.Seconds;
	}

	//-------------------------------------------------------

	public int GetListIndex()
	{
		return m_ListIndex;
	}

	/// <summary>
	/// リスト上で格納された位置(Timer運用系でデバッグ表示を行う時に必要)
	/// </summary>
	/// <param name="index">リストインデックス</param>
	public void SetListIndex(int index)
	{
		m_ListIndex = index;
	}
}
