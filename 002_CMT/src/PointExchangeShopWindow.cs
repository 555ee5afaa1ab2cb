/*
 * Shows the point exchange shop popup. Init reads the event id from key 999 and a close callback
 * from key 1000. SetupUI then shows the current event point, after 0.15 s the shop end date, and
 * after another 0.15 s hands the event's shop items and the point label to the ExchangeList. The
 * callback runs when the close animation ends.
 */
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class PointExchangeShopWindow : PopupWindowBase
{
	[UnityEngine.SerializeField] private Text _CurrentPoint;
	[UnityEngine.SerializeField] private Text _ExchangePeriod;
	[UnityEngine.SerializeField] private ExchangeList _ListView;

	private int _EventId;
	private Action cb;
	
	public override void Init(Dictionary<int, object> initData) {
		base.Init(initData);
		if(initData == null) {
			CloseAndDestroy();
			return;
		}

		_EventId = (int)initData[999];
		// May hold null; the cast then yields null and OnCloseAnimationEnd skips the call.
		cb = (Action) initData[1000];
		ResetUI();

		StartCoroutine(SetupUI());
	}

	private void ResetUI() {
		_CurrentPoint.text = "0";
		_ExchangePeriod.text = string.Empty;
	}

	private IEnumerator SetupUI() {
		EventPointInfo pointInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventPoint(_EventId);
		if(pointInfo == null) {
			yield break;
		}

		_CurrentPoint.text = string.Format("{0}", pointInfo.event_point);

		yield return new UnityEngine.WaitForSeconds(0.15f);
		ActiveEventInfo activeInfo = SingletonBase<EventInfoManager>.GetInstance().GetOpenEventInfo(EventInfo.Type.Point);
		if(activeInfo != null) {
			_ExchangePeriod.text = activeInfo.m_EventShopInfo != null ? activeInfo.m_EventShopInfo.GetEndDate() : string.Empty;
		}
		
		yield return new UnityEngine.WaitForSeconds(0.15f);
		ShopData list = (ShopData) SingletonMonoBehaviour<GamePlayData>.GetInstance().apiData[ApiDataType.item_shop_data];
		if(list == null) {
			yield break;
		}

		_ListView.Prepare(_EventId, list.FetchEventShopItems(_EventId), _CurrentPoint);
	}

	/// <summary>
	/// The callback runs after the close animation and before the base handling, so the opener
	/// refreshes only once the window has animated away.
	/// </summary>
	protected override void OnCloseAnimationEnd() {
		if(cb != null) {
			cb();
		}
		
		base.OnCloseAnimationEnd();
	}
}
