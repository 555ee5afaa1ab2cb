/*
 * Shows the infinity puzzle score rewards as rows sorted by required score. Init reads the panel
 * number, shows the matching title, clears old rows and starts OpSetup. OpSetup requests the
 * reward list for the running event, or the normal weekly set, and waits for the reply. It then
 * picks one list by panel and mode and fills the rows. A failed or empty reply shows the empty
 * marker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ApiDefine = AppDefine.ApiDefine;

/// <summary>
/// 無限ぱずるのスコア報酬 (インセンティブ) の一覧 (PopupKind.InfinityPuzzleInsentive)。
/// パネル 0 はハイスコア、1 は累計スコアの報酬で、トップ画面のハイスコア欄のタブと同じ番号。
/// </summary>
public class InfinityPuzzleInsentive : PopupWindowBase
{
	public class Param
	{
		public int panelType;
	}

	/// <summary>初期化データのキー (PopupWindowManager.InitParamKey.INIT_DATA、InfinityPuzzleCardSorting と同じ)</summary>
	private const int INIT_DATA = 999;

	private const int PanelTotalscore = 1;

	[SerializeField] private RectTransform _transList;
	[SerializeField] private InfinityPuzzleInsentiveIcon _itemPrefab;	// 1 行分 (アイコン・個数・必要スコア・受け取り済み)
	[SerializeField] private GameObject[] _titles;						// パネルごとの見出し (panelType の順)
	[SerializeField] private GameObject _emptyObject;					// 報酬なしの表示

	private Param _param;

	public override void Init(Dictionary<int, object> initData)
	{
		base.Init(initData);
		// Without the parameter there is no panel to show, so the popup closes itself.
		if (initData == null || !initData.ContainsKey(INIT_DATA))
		{
			CloseAndDestroy();
			return;
		}

		// A value of another type falls back to a new Param, which gives panel 0.
		_param = initData[INIT_DATA] as Param ?? new Param();

		if (_titles != null)
		{
			for (int i = 0; i < _titles.Length; i++)
			{
				if (_titles[i] != null) _titles[i].SetActive(i == _param.panelType);
			}
		}
		if (_emptyObject != null)
		{
			_emptyObject.SetActive(false);
		}
		InfinityPuzzleUtility.InitPrefabs(_itemPrefab, _transList.parent as RectTransform);
		// Removes rows left from an earlier fill, so SetList only ever adds.
		InfinityPuzzleUtility.DestroyChildren(_transList);

		StartCoroutine(OpSetup());
	}

	private IEnumerator OpSetup()
	{
		// イベント中 (と結果発表中) はそのイベントの報酬、それ以外は週ごとの通常の報酬 (game_id 0)
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventInfo(EventInfo.Type.Infinity);
		// An event that is neither running nor in its result period is dropped, which sends
		// game_id 0.
		if (eventInfo != null && !(eventInfo.IsActive || eventInfo.IsResult))
		{
			eventInfo = null;
		}

		var connection = new Connections();
		var param = ApiDataManager.RequestParam();
		param["game_id"] = eventInfo != null ? eventInfo.id : 0;
		param["category"] = (int)AppDefine.EventType.Infinity;

		bool isResult = false;
		EventScoreRewardInfoList rewardInfos = null;
		int packetNumber = 0;
		packetNumber = connection.CallAPI<EventScoreRewardInfoList>(ApiDefine.event_score_reward_info_list, (data, isError) =>
		{
			// Set before the error check, so the wait below also ends on failure or cancel. In
			// that case rewardInfos stays null and the empty marker is shown.
			isResult = true;
			if (HTTP.PacketCanceled(packetNumber) || isError)
			{
				return;
			}
			rewardInfos = data;
		},
		param);

		while (!isResult)
		{
			yield return null;
		}

		SetList(SelectList(rewardInfos, eventInfo != null));
	}

	private List<EventScoreRewardInfoList.RewardInfo> SelectList(EventScoreRewardInfoList rewardInfos, bool isEvent)
	{
		if (rewardInfos == null)
		{
			return null;
		}
		// Panel 1 always reads the total score list, whatever the mode.
		if (_param.panelType == PanelTotalscore)
		{
			return rewardInfos.total_score_single;
		}
		// ハイスコアは、イベントではそのイベントのハイスコア、通常は週の最終ハイスコア (トップ画面と同じ)
		return isEvent ? rewardInfos.high_score_single : rewardInfos.final_high_score_single;
	}

	private void SetList(List<EventScoreRewardInfoList.RewardInfo> list)
	{
		// A null reply and an empty list both end here with the marker on.
		if (list == null || list.Count == 0)
		{
			if (_emptyObject != null)
			{
				_emptyObject.SetActive(true);
			}
			return;
		}

		// 必要スコアの低い順
		foreach (var rewardInfo in list.Where(x => x != null).OrderBy(x => x.score))
		{
			// Each row is cloned under the list with worldPositionStays false, then switched on
			// and filled.
			InfinityPuzzleInsentiveIcon item = Instantiate(_itemPrefab, _transList, false);
			item.gameObject.SetActive(true);
			item.Setup(rewardInfo);
		}
	}
}
