/*
 * Shows the player's event point, total point and next point reward on a slide-in board built on
 * DropCompBoard. Setup reads the point record and the next reward from EventInfoManager and fills
 * every label. SetupBeforeStatus then rewinds the point labels by the points just earned and hides
 * the next-reward area. PlayCurrentStatus uses AutoTimer to count up from those earlier values to
 * the current ones over one second. Half a second later it shows the next-reward area again,
 * unless every reward is complete, and runs the callback. Calls must come in that order, because
 * the later two methods return early while epi is null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PointEventBoard : DropCompBoard {

	[SerializeField] private Text 					_CurrentPoint;
	[SerializeField] private Text 					_TotalPoint;
	[SerializeField] private Text 					_DiffPoint;
	[SerializeField] private NextInsentiveObject 	_insentive;
	[SerializeField] private Text 					_PeriodLabel;

	[SerializeField] private Text 					_EventName;
	[SerializeField] private GameObject				_NextDiff;
	[SerializeField] private Text 					_CompleteLabel;

	private EventNextRewardInfo.Reward _nextReward;
	private EventPointInfo epi;


	private bool 	allComplete;
	private string 	diffPointBackup;
	private int 	beforeEventPoint;
	private int 	beforeTotalPoint;

	private void 	Reset() {
		_PeriodLabel.text 	= string.Empty;
		_CurrentPoint.text 	= string.Empty;
		_TotalPoint.text 	= string.Empty;
		_DiffPoint.text 	= string.Empty;
		_CompleteLabel.text = string.Empty;
		_insentive.Reset();
	}

	void 	Awake() {
		Reset();
		if(m_Transform != null) {
			m_DefaultPosition = m_Transform.anchoredPosition;
		}
		m_IsSelfDestroy = false;
		PrepareSlide();
	}

	/// <summary>
	/// Fills the board from EventInfoManager: the end date of the open point event, then the points
	/// for eventId. A null point record leaves the labels as Reset cleared them, and
	/// SetupBeforeStatus and PlayCurrentStatus then do nothing. allComplete is set only when a next
	/// reward exists but its reward list is null. An empty list leaves the diff label and the
	/// incentive untouched.
	/// </summary>
	public void Setup(int eventId) {
		allComplete = false;
		ActiveEventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
		if(eventInfo != null && eventInfo.m_EventInfo != null) {
			_PeriodLabel.text = eventInfo.m_EventInfo.GetEndDate();
		}

		epi = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(eventId);
		if(epi == null) {
			return;
		}

		_CurrentPoint.text 	= string.Format("{0}", epi.event_point);
		_TotalPoint.text 	= string.Format("{0}", epi.total_point);

		PrepareNextReward();
		if(_nextReward != null) {
			var rewards = _nextReward.reward;
			if(rewards != null) {
				if(rewards.Count > 0) {
					_DiffPoint.text = string.Format("{0}", _nextReward.rest_point);
					_insentive.Setup(rewards[0]);
				}
			} else {
				allComplete = true;
				_CompleteLabel.text = SystemTextManager.GetText(SystemTextManager.Keywords.point_event_insentive_complete);
				_DiffPoint.text = string.Empty;
				_NextDiff.SetActive(false);
				_insentive.gameObject.SetActive(false);
			}
		}
	}

	private void 	PrepareNextReward() {
		EventNextRewardInfo nr = SingletonBase<EventInfoManager>.GetInstance().GetEventNextReward();
		if(nr == null) {
			return;
		}

		// When GetEventNextReward returns null, _nextReward keeps whatever an earlier call stored.
		_nextReward = nr.single;
	}

	public void 	SetupBeforeStatus(int totalPoint) {
		if(epi == null) {
			return;
		}

		// Rewinds by the points just gained. For example, event_point 1200 and totalPoint 300 give
		// 900, and AnimatePointStatus counts up from that value.
		beforeEventPoint = epi.event_point - totalPoint;
		beforeTotalPoint = epi.total_point - totalPoint;

		_CurrentPoint.text 	= string.Format("{0}", beforeEventPoint);
		_TotalPoint.text 	= string.Format("{0}", beforeTotalPoint);

		_NextDiff.SetActive(false);
		_insentive.gameObject.SetActive(false);
	}

	public void PlayCurrentStatus(int totalPoint, Action callback) {
		if(epi == null) {
			return;
		}

		StaticMonoBehaviour<AutoTimer>.Instance.AddUpdate(1f, AnimatePointStatus, () => {
			_CurrentPoint.text 	= string.Format("{0}", epi.event_point);
			_TotalPoint.text 	= string.Format("{0}", epi.total_point);
			StaticMonoBehaviour<AutoTimer>.Instance.AddDelay(0.5f, () => {
				if(!allComplete) {
					_NextDiff.SetActive(true);
					_insentive.gameObject.SetActive(true);
				}

				if(callback != null) {
					callback();
				}
			});
		});
	}

	/// <summary>
	/// delta is the fraction passed to Mathf.Lerp, which clamps it to 0..1. From 900 to 1200 at
	/// delta 0.5 the result is 1050, and the int cast drops any fraction.
	/// </summary>
	private void AnimatePointStatus (float delta) {
		int totalCount = (int) Mathf.Lerp(beforeEventPoint, epi.event_point, delta);
		int eventCount = (int) Mathf.Lerp(beforeTotalPoint, epi.total_point, delta);

		_CurrentPoint.text 	= string.Format("{0}", totalCount);
		_TotalPoint.text 	= string.Format("{0}", eventCount);
	}
}
