using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// イベントの報酬一覧 (PopupKind.EventReward, プレハブ EventRewardWindow)
/// 開く側 (DropRewardButton, IPCompListButton) はイベントの種類を InitParamKey.GiftType (2) で渡す。
/// EventInfoManager.GetEventRewardList の報酬を EventRewardEndlessList に並べる。
/// タブはその一覧の index (ドロップ: 0 みんなで集めた分, 1 自分の分 / IP: 0 スター, 1 ステージ)。
/// </summary>
public class EventRewardWindow : PopupWindowBase
{
	[SerializeField]
	private EventRewardEndlessList m_EndlessList;

	private AppDefine.EventType m_EventType = AppDefine.EventType.Drop;

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);

		object value;
		if (initData != null && initData.TryGetValue((int)PopupWindowManager.InitParamKey.GiftType, out value))
		{
			m_EventType = (AppDefine.EventType)value;
		}
		m_EndlessList.Init(null);
		OnClickTab(0);
	}

	/// <summary>
	/// タブ: 報酬一覧の index を切り替える
	/// </summary>
	public void OnClickTab(int index)
	{
		m_EndlessList.ClearAndAddDatas(SingletonBase<EventInfoManager>.GetInstance().GetEventRewardList(m_EventType, index));
	}

	public void OnClose()
	{
		CloseAndDestroy();
	}
}
