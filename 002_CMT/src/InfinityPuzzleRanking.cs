/*
 * Shows the infinity puzzle ranking in an endless list. Init prepares the list and starts OpSetup.
 * OpSetup requests the raw ranking for the current infinity event, or for event 0 when there is
 * none, waits for the reply and hands it to Parse. Parse turns the first schedule into rows whose
 * rank comes from the keys. SetList sorts them by rank and shows the empty marker when there are
 * none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 無限ぱずるのランキング (PopupKind.InfinityPuzzleRanking)。
/// サーバーの順位表 { スケジュール: { 順位: 行 } } の最初のスケジュールを順位の順に並べる。
/// </summary>
public class InfinityPuzzleRanking : PopupWindowBase
{
	public enum Type
	{
		Highscore = 0,	// ハイスコアの順位
	}

	[SerializeField] private EndlessList _list;			// 行は InfinityPuzzleRankingEndlessListItem
	[SerializeField] private GameObject _emptyObject;		// ランキングなしの表示

	public override void Init(Dictionary<int, object> initData)
	{
		// 種類 (Type) はハイスコアだけなので、初期化データは読まない
		base.Init(initData);

		if (_emptyObject != null)
		{
			_emptyObject.SetActive(false);
		}
		if (_list != null)
		{
			_list.Init(null);
			// 行のドラッグをリストのスクロールに渡す
			_list.OnItemCreate = item =>
			{
				var touchItem = item as TouchScrollEndlessListItem;
				if (touchItem != null)
				{
					touchItem.SetTouchScrollRect(_list);
				}
			};
			// Clears rows from any earlier opening before the request returns.
			_list.ClearAllItem();
		}

		StartCoroutine(OpSetup());
	}

	private IEnumerator OpSetup()
	{
		// イベントがあればそのイベント、無ければ通常 (0) の順位表
		EventInfo eventInfo = SingletonBase<EventInfoManager>.GetInstance().GetEventInfo(EventInfo.Type.Infinity);

		var connection = new Connections();
		var param = ApiDataManager.RequestParam();
		param["event_id"] = eventInfo != null ? eventInfo.id : 0;

		bool isResult = false;
		IDictionary dataDict = null;
		int packetNumber = 0;
		packetNumber = connection.CallAPIRaw(AppDefine.ApiDefine.event_ranking_list, (data, isError) =>
		{
			// Set first, so the wait also ends on error or cancel. dataDict then stays null and an
			// empty list is shown.
			isResult = true;
			if (HTTP.PacketCanceled(packetNumber) || isError)
			{
				return;
			}
			dataDict = data;
		}, param);

		while (!isResult)
		{
			yield return null;
		}

		SetList(Parse(dataDict));
	}

	/// <summary>
	/// 最初のスケジュールの行を読む。行に順位は無いので、キーの順位を入れる。
	/// </summary>
	private static List<EventRankingList> Parse(IDictionary dataDict)
	{
		var rows = new List<EventRankingList>();
		if (dataDict == null)
		{
			return rows;
		}

		foreach (DictionaryEntry schedule in dataDict)
		{
			// Schedules whose value is not a dictionary are skipped without ending the loop.
			var places = schedule.Value as IDictionary;
			if (places == null)
			{
				continue;
			}
			foreach (DictionaryEntry place in places)
			{
				var row = DataTableUtil.ParseFromObject(place.Value, typeof(EventRankingList)) as EventRankingList;
				if (row == null)
				{
					continue;
				}
				// The place key, e.g. "3", becomes rank 3.
				row.rank = Convert.ToInt32(place.Key);
				rows.Add(row);
			}
			// Only the first usable schedule is read.
			break;
		}
		return rows;
	}

	private void SetList(List<EventRankingList> rows)
	{
		if (_emptyObject != null)
		{
			_emptyObject.SetActive(rows.Count == 0);
		}
		if (_list == null)
		{
			return;
		}

		_list.ClearAllItem();
		// Rows are added without relayout and are positioned once at the end by
		// ResetAllItemPosAndData.
		foreach (var row in rows.OrderBy(x => x.rank))
		{
			_list.AddDataWithoutResetUI(new InfinityPuzzleRankingEndlessListItemData() { info = row });
		}
		_list.ResetAllItemPosAndData();
	}
}
