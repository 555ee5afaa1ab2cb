/*
 * Shows the VIP purchase end date as text and runs a SimpleTimer until that moment. When the timer
 * ends, the text goes back to a dashed placeholder and the callback given to Play runs. Update
 * starts the timer by itself, with no callback, whenever none is running and
 * VipShopInfo.m_VipEndDate is set. OnStopTimer serves as both the timer's stop event and the reset
 * used by Play: it clears m_Timer, restores the placeholder, then fires and discards OnStopEvent.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

public class VipTimeViewer : MonoBehaviour {

	private const string NO_DATE = "----/--/-- --:--まで";
	private const string DATE_FORMAT = "yyyy/MM/dd HH:mmまで";

	[SerializeField]
	private Text			m_TimerText;

	private bool			m_IsUpdate = false;

	private SimpleTimer		m_Timer = null;

	public Action			OnStopEvent;

	private void Awake() {
		if( this.m_TimerText != null && m_Timer == null) {
			this.m_TimerText.text = NO_DATE;
		}
	}

	private void OnDestroy() {
		this.Stop();
	}

	private void Update() {
		// While m_Timer is null and the end date is set, Play(null) is tried again every frame,
		// including after a run ends or when Play returned early.
		if (m_Timer != null ) return;

		if( string.IsNullOrEmpty(VipShopInfo.m_VipEndDate) ) {
			return;
		}

		this.Play(null);
	}

	public void Play(Action callback) {
		// 既に再生済みかもしれないので、止めておく
		this.OnStopTimer();

		this.OnStopEvent = callback;

		if( string.IsNullOrEmpty(VipShopInfo.Data.m_PurchaseEndDate) ) {
			return;
		}

		string endDateString = VipShopInfo.Data.m_PurchaseEndDate;
		
		if( this.m_TimerText != null ) {
			DateTime dt = DateUtils.GetDateTimeFromString(endDateString);
			this.m_TimerText.text = dt.ToString(DATE_FORMAT);
		}

		float timeSec = 0.0f;
		if(!string.IsNullOrEmpty(endDateString)) {
			// 現在時刻と終了時刻の秒の差分を取る
			long remainTime = DateUtils.GetUnixTime(AppServerTimer.Instance.GetServerDate(), false);
			long endTime = DateUtils.GetUnixTime(DateUtils.GetDateTimeFromString(endDateString), false);

			if( remainTime < endTime ) {
				// Seconds left in Unix time, e.g. an end one hour past server time gives 3600; an
				// end at or before now leaves 0.
				timeSec = endTime - remainTime;
			}
		}

		if(timeSec <= 0.0f) {
			// Already expired: the placeholder is shown and the callback just stored runs at once.
			this.OnStopTimer();
			return;
		}
		
		// 再生
		if(this.m_Timer == null) {
			this.m_Timer = new SimpleTimer();
			this.m_Timer.IsPlayingOnSuspend = true;
			this.m_Timer.OnStopEvent = OnStopTimer;
		}
		this.m_Timer.Play(timeSec);
	}

	public void Stop() {
		// 再生終了時に呼ばれるイベントを消す
		this.OnStopEvent = null;

		// タイマー終了
		if(this.m_Timer != null) {
			this.m_Timer.Stop();
		}
		this.m_Timer = null;
	}

	private void OnStopTimer() {
		if( this.m_TimerText != null ) {
			m_TimerText.text = NO_DATE;
		}

		m_Timer = null;

		// 終了時のイベント呼び出し
		if(this.OnStopEvent != null) {
			this.OnStopEvent();
		}
		this.OnStopEvent = null;
	}
}
