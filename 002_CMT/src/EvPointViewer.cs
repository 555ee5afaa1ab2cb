/*
 * Displays the point value of the open point event, either the current or the total figure, and
 * can animate a recent gain by counting up to the new value. Update polls GetEventPoint each frame
 * and redraws on change, but pauses while the add-effect timer exists. Callers first call
 * InitAddEffect with the gained amount, which shows the value minus that amount. They then call
 * PlayAddEffect, whose timer drives OnAddEffectUpdate and ends in OnAddEffectEnd; that clears the
 * timer and runs the caller's callback once.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class EvPointViewer : MonoBehaviour
{
	[SerializeField]
	private NumberViewerBase m_NumberViewer;
	[SerializeField]
	private Text m_NumberText;
	[SerializeField]
	private ViewMode m_Mode = ViewMode.Current;

	private int m_ViewValue = -1;

	private int m_EffectAddValue = 0;
	private SimpleTimer m_AddEffectTimer = null;
	private Action OnEndPlayAddEffect = null;

	/// <summary>
	/// The event point.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public static int GetEventPoint(ViewMode mode)
	{
		// Returns 0 when no point event is open or its point info is missing; Current mode returns
		// event_point and any other mode returns total_point.
		ActiveEventInfo eventInfo
			= SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
		if(eventInfo == null)
		{
			return 0;			// 開催中のイベントなし.
		}

		// スコア系イベント開催中.
		EventPointInfo eventPoint
			= SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(eventInfo.GetEventId());
		if(eventPoint == null)
		{
			return 0;			// スコアイベントの情報がnullだった珍しい.
		}

		if(mode == ViewMode.Current)
		{
			return eventPoint.event_point;
		}

		return eventPoint.total_point;
	}

	//現在表示している値
	public int CurrentViewNum{ get{ return m_ViewValue; }}


	private void Start()
	{
		// Only fills in the value if nothing has set it yet, so a reduced value shown by
		// InitAddEffect before Start is kept.
		if(m_ViewValue < 0)
		{
			// 未設定状態だったら、今の値設定しておけて
			UpdateViewer(GetEventPoint(m_Mode));
		}
	}

	private void OnDestroy()
	{
		// The callback is cleared first, so destroying the viewer ends the effect without invoking
		// it.
		OnEndPlayAddEffect = null;

		OnAddEffectEnd();
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// While an add effect runs, the animation owns the displayed value.
		if (m_AddEffectTimer != null)
		{
			return;
		}

		int value = GetEventPoint(m_Mode);
		if (value == m_ViewValue)
		{
			return;
		}

		UpdateViewer(value);
	}

	protected virtual void UpdateViewer(int value)
	{
		m_ViewValue = value;

		if (m_NumberViewer != null)
		{
			m_NumberViewer.SetValue(value, false, true);
		}

		if (m_NumberText != null)
		{
			m_NumberText.text = string.Format("{0:N0}", value);
		}
	}

	/// <summary>
	/// Sets the mode.
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void SetMode(ViewMode mode)
	{
		m_Mode = mode;

		if (m_AddEffectTimer != null)
		{
			return;
		}

		int value = GetEventPoint(m_Mode);
		UpdateViewer(value);
	}

	/// <summary>
	/// Inits the add effect.
	/// </summary>
	/// <param name="addValue">Add value.</param>
	public void InitAddEffect(int addValue)
	{
		m_EffectAddValue = addValue;
		if (m_AddEffectTimer == null)
		{
			m_AddEffectTimer = new SimpleTimer();
			m_AddEffectTimer.OnUpdateEvent = OnAddEffectUpdate;
			m_AddEffectTimer.OnStopEvent = OnAddEffectEnd;
		}

		UpdateViewer(GetEventPoint(m_Mode) - m_EffectAddValue);
	}

	/// <summary>
	/// Plaies the add effect.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void PlayAddEffect(Action callback)
	{
		OnEndPlayAddEffect = callback;

		if (m_AddEffectTimer == null || m_EffectAddValue <= 0)
		{
			OnAddEffectEnd();
		}
		else
		{
			m_AddEffectTimer.Play(0.5f);
		}
	}

	public void OnAddEffectUpdate(SimpleTimer timer)
	{
		if (timer == null)
		{
			return;
		}

		// percent is the share of the 0.5 second effect still left, so the shown value climbs to
		// the full total; with 1000 points, an add value of 100 and 0.25 seconds left, percent is
		// 0.5 and 950 is shown.
		float percent = timer.RemainingSeconds / 0.5f;

		UpdateViewer((int)(GetEventPoint(m_Mode) - m_EffectAddValue * percent));
	}

	private void OnAddEffectEnd()
	{
		if (m_AddEffectTimer != null)
		{
			if (m_AddEffectTimer.IsPlaying)
			{
				m_AddEffectTimer.OnUpdateEvent = null;
				m_AddEffectTimer.OnStopEvent = null;
				m_AddEffectTimer.Stop();	// 特に放っておくとたまに残るみたいなので明示的に止める.
			}
			m_AddEffectTimer = null;
		}

		m_EffectAddValue = 0;
		if (OnEndPlayAddEffect != null)
		{
			OnEndPlayAddEffect();
		}
		OnEndPlayAddEffect = null;
	}

	public enum ViewMode
	{
        Current = 0,//カレント
        Total,		//トータル
	}
}
