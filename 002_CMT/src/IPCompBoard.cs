/*
 * Drives a board that shows how many stars the player has against a list of reward thresholds.
 * InitView stores the list and the total, picks the first entry whose NeedNum exceeds the total,
 * and shows it through SetView, which also updates the gauge and the current count. SlideIn moves
 * the board in from the right along an animation curve driven by a SimpleTimer. PlayStarAnimation
 * plays a one-second effect and then adds one star to the shown count, moving to the next
 * threshold once the remaining need reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class IPCompBoard : MonoBehaviour {
	[SerializeField]
	private RectTransform m_Transform;
	private Vector2 m_DefaultPosition = Vector2.zero;

	private SimpleTimer m_SlideInTimer;
	public bool IsSlideInPlaying { get { return m_SlideInTimer != null; } }
	private float m_SlideInX;
	[SerializeField]
	private AnimationCurve m_MoveCurve;

	// ------------------------------------
	[SerializeField]
	private IPCompBoardGaugeArea m_StarGaugeArea;

	[SerializeField]
	private NumberViewerBase m_StarTotalNum;

	[SerializeField]
	private NumberViewerBase m_StarCurrentNum;

	[SerializeField]
	private GameObject m_ClearIPPrefab;
	private ClearIPAnimation m_ClearIP;
	/// <summary>
	/// True from PlayStarAnimation until OnStarEnd or OnDestroy clears it.
	/// </summary>
	private bool m_IsGetStarPlaying;
	public bool IsGetStarPlaying { get { return m_IsGetStarPlaying; } }

	// ------------------------------------
	private List<EventRewardInfo> m_CompList;
	private int m_ViewCompListIndex;
	/// <summary>
	/// The shown star count and the stars still missing for the entry at m_ViewCompListIndex; both
	/// change by one per star animation.
	/// </summary>
	private int m_ViewCurrentStar;
	private int m_ViewNeedStar;

	[SerializeField]
	private IPHelpButton m_HelpButton;

	// ------------------------------------
	[SerializeField]
	private Text m_EventEndDate;
	private const string EVENT_END_FORMAT = "yyyy/MM/dd HH:mmまで";

	// ------------------------------------
	private void Awake()
	{
		if (m_Transform != null)
		{
			m_DefaultPosition = m_Transform.anchoredPosition;
		}
	}

	private void OnDestroy()
	{
		CancelSlideIn();
		CancelStar();
	}

	// ------------------------------------
	public void InitView(List<EventRewardInfo> compList, int totalStar, bool isHelpOn)
	{
		m_CompList = compList;
		// No caller passes this value, so the first SetView call sees a changed index and
		// recomputes the needed stars.
		m_ViewCompListIndex = -999;
		m_ViewCurrentStar = totalStar;
		m_ViewNeedStar = 0;

		if (m_StarGaugeArea != null)
		{
			m_StarGaugeArea.Prepare(compList, m_ViewCurrentStar);
		}

		int starIndex = 0;
		int viewIndex = -1;
		if (m_CompList != null && m_CompList.Count > 0)
		{
			// The total shown is the NeedNum of the last entry, and the view index is the first
			// entry not yet reached; with NeedNums 3, 6 and 10 and 4 stars, the total shows 10 and
			// the index is 1.
			starIndex = m_CompList[m_CompList.Count - 1].NeedNum;
			for (int i = 0, max = m_CompList.Count; i < max; ++i)
			{
				if (m_CompList[i].NeedNum > totalStar)
				{
					viewIndex = i;
					break;
				}
			}
		}

		if (m_StarTotalNum != null)
		{
			m_StarTotalNum.SetValue(starIndex, false, false);
		}

		SetView(viewIndex, false);

		if (m_HelpButton != null)
		{
			if (isHelpOn)
			{
				m_HelpButton.Show();
			}
			else
			{
				m_HelpButton.Hide();
			}
		}


		if(m_EventEndDate != null)
		{
			EventInfo info = SingletonBase<EventInfoManager>.GetInstance().GetActiveEventInfo(EventInfo.Type.IP);
			if (info != null)
			{
				m_EventEndDate.enabled = true;
				m_EventEndDate.text = (DateUtils.GetDateTimeFromString(info.to_date).ToString(EVENT_END_FORMAT));
			}
			else
			{
				m_EventEndDate.enabled = false;
			}
		}
	}

	private void SetView(int index, bool isAnimation)
	{
		if (m_CompList == null || m_CompList.Count <= index)
		{
			index = -1;
		}

		// Needed stars are recomputed only when the index changes; with index 1 (NeedNum 6) and 4
		// stars shown, 2 stars remain.
		if (m_ViewCompListIndex != index)
		{
			m_ViewCompListIndex = index;

			if (m_ViewCompListIndex < 0)
			{
				m_ViewNeedStar = 0;
			}
			else
			{
				m_ViewNeedStar = m_CompList[m_ViewCompListIndex].NeedNum - m_ViewCurrentStar;
			}
		}

		if (m_StarGaugeArea != null)
		{
			m_StarGaugeArea.Check(m_ViewCurrentStar);
		}

		if (m_StarCurrentNum != null)
		{
			m_StarCurrentNum.SetValue(m_ViewCurrentStar, false, false);
		}
	}

	#region スライドイン
	/// <summary>
	/// スライドイン開始.
	/// </summary>
	public void SlideIn()
	{
		if (m_Transform != null)
		{
			Vector2 position = m_DefaultPosition;
			// Starts the board just past the right screen edge: half the screen width plus half
			// its own width from the anchor.
			position.x = (DisplaySetting.ScreenWidth + m_Transform.sizeDelta.x) * 0.5f;
			m_Transform.anchoredPosition = position;
			m_SlideInX = position.x;
		}

		m_SlideInTimer = new SimpleTimer();
		m_SlideInTimer.OnUpdateEvent = OnSlideInUpdate;
		m_SlideInTimer.OnStopEvent = OnSlideInEnd;
		// The last curve key's time sets the duration, so the curve needs at least one key.
		m_SlideInTimer.Play(m_MoveCurve.keys[m_MoveCurve.length - 1].time);
	}

	private void OnSlideInUpdate(SimpleTimer timer)
	{
		if (timer == null)
		{
			return;
		}

		float time = m_MoveCurve.keys[m_MoveCurve.length - 1].time - timer.RemainingSeconds;
		Vector2 position = m_DefaultPosition;
		// A curve value of 0 keeps the start X and 1 reaches the default X, interpolating between
		// them.
		position.x = m_SlideInX + (m_DefaultPosition.x - m_SlideInX) * m_MoveCurve.Evaluate(time);
		m_Transform.anchoredPosition = position;
	}

	private void OnSlideInEnd()
	{
		m_SlideInTimer = null;
		m_Transform.anchoredPosition = m_DefaultPosition;
	}

	private void CancelSlideIn()
	{
		if (m_SlideInTimer != null)
		{
			m_SlideInTimer.OnUpdateEvent = OnSlideInUpdate;
			m_SlideInTimer.OnStopEvent = OnSlideInEnd;
			m_SlideInTimer.Stop();
		}
		m_SlideInTimer = null;
	}
	#endregion

	#region 星獲得演出
	private void ClearIPObjCheck()
	{
		if (m_ClearIP == null)
		{
			GameObject obj = GameObject.Instantiate(m_ClearIPPrefab) as GameObject;
			if (obj != null)
			{
				m_ClearIP = obj.GetComponent<ClearIPAnimation>();
				CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, m_ClearIP.transform, false);
			}
		}
	}

	public void ShowBackground()
	{
		ClearIPObjCheck();
		if (m_ClearIP != null)
		{
			m_ClearIP.ShowBackground();
		}
	}

	public void HideBackground()
	{
		ClearIPObjCheck();
		if (m_ClearIP != null)
		{
			m_ClearIP.HideBackground();
		}
	}

	public void PlayStarAnimation(int starIndex)
	{
		ClearIPObjCheck();

		m_IsGetStarPlaying = true;
		StartCoroutine(StarAnimationCoroutine(starIndex));
	}

	private IEnumerator StarAnimationCoroutine(int starIndex)
	{
		if (m_ClearIP == null)
		{
			OnStarEnd();
			yield break;
		}

		m_ClearIP.Play(starIndex);
		// The star is counted only after this fixed one-second wait, not when the effect finishes.
		yield return new WaitForSeconds(1.0f);

		OnStarEnd();
	}

	private void OnStarEnd()
	{
		int viewIndex = m_ViewCompListIndex;
		m_ViewCurrentStar++;
		// Continuing the example of 4 stars toward NeedNum 6: the second star brings the need to
		// zero and moves the index to 2, whose need SetView recomputes as 10 minus 6, that is 4.
		if (m_ViewNeedStar > 0)
		{
			m_ViewNeedStar--;
			if (m_ViewNeedStar <= 0)
			{
				viewIndex++;
			}
		}
		SetView(viewIndex, true);
		CancelStar();
	}

	private void CancelStar()
	{
		m_IsGetStarPlaying = false;
	}
	#endregion
}
