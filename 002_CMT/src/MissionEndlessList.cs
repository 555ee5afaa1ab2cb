/*
 * Wraps EndlessList for the mission screen. MissionInfo records are first wrapped into
 * MissionEndlessItemData. The list is then cleared and refilled in a fixed order by state: states
 * 2 and 4 first, then 0 and 1, then 3. Any other state is dropped.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// ミッション画面で使用する EndlessList
/// </summary>
public class MissionEndlessList : EndlessList
{
	/// <summary>
	/// リストの再生成
	/// </summary>
	public void RefreshList(List<MissionInfo> newDatas, bool isShowUnsolvedList)
	{
		// Converts to item data first, then reuses the overload below.
		RefreshList (CreateListItemData (newDatas), isShowUnsolvedList);
	}

	public void RefreshList(List<MissionEndlessItemData> newDatas, bool isShowUnsolvedList)
	{
		ClearAllItem();
		List<MissionEndlessItemData> readyToGet = new List<MissionEndlessItemData> ();
		List<MissionEndlessItemData> goingNow = new List<MissionEndlessItemData> ();
		List<MissionEndlessItemData> finished = new List<MissionEndlessItemData> ();
		// Example: states [3, 0, 2] give goingNow=[2], readyToGet=[0] and finished=[3], so the
		// display order becomes 2, 0, 3. Within a bucket, items keep the order they were received
		// in.
		for (int i = 0; i < newDatas.Count; ++i)
		{
			switch (newDatas [i].MissionInfo.state) {
			case 0:
			case 1:
				readyToGet.Add (newDatas [i]);
				break;
			case 2:
			case 4:
				goingNow.Add (newDatas [i]);
				break;
			case 3:
				finished.Add (newDatas [i]);
				break;
			default:
				break;
			}
		}
		for (int i = 0; i < goingNow.Count; ++i) {
			// Items are added without a UI reset one at a time; positions and data are reset once,
			// after all three buckets are in.
			AddDataWithoutResetUI (goingNow [i]);
		}
		for (int i = 0; i < readyToGet.Count; ++i) {
			AddDataWithoutResetUI (readyToGet [i]);
		}
		for (int i = 0; i < finished.Count; ++i) {
			AddDataWithoutResetUI (finished [i]);
		}
		ResetAllItemPosAndData();
	}

	/// <summary>
	/// データを MissionEndlessItemData に変換
	/// </summary>
	private static List<MissionEndlessItemData> CreateListItemData(List<MissionInfo> datas)
	{
		// One item data is made per MissionInfo, in the same order; an empty input gives an empty
		// list.
		List<MissionEndlessItemData> result = new List<MissionEndlessItemData>();
		for (int i = 0; i < datas.Count; ++i)
		{
			result.Add(new MissionEndlessItemData(datas[i]));
		}
		return result;
	}
}
