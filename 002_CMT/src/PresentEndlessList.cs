/*
 * Rebuilds an endless list of presents. Raw PresentInfo data is first wrapped into
 * PresentEndlessItemData. The rows are then sorted by GetDate, added without per-item layout and
 * laid out once. Finally each row's receive button is shown or hidden for the current mode.
 * RemoveItem deletes a row by present id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class PresentEndlessList : EndlessList {
	public override void Init(EndlessListItem.OnClickDel onClick) {
		base.Init(onClick);
	}

	public void RefreshList(List<PresentInfo> newDatas, bool isShowUnAcquiredList, bool isSortByNew) {
		this.RefreshList(CreateListItemData(newDatas, isShowUnAcquiredList), isShowUnAcquiredList, isSortByNew);
	}

	public void RefreshList(List<EndlessListItemData> newDatas, bool isShowUnAcquiredList, bool isSortByNew) {
		this.ClearAllItem();

		// isSortByNew true sorts by GetDate ascending and false sorts descending; every element
		// must be a PresentEndlessItemData or the cast throws.
		newDatas.Sort((a, b) => {
			if(isSortByNew) {
				return ((PresentEndlessItemData)a).GetDate.CompareTo(((PresentEndlessItemData)b).GetDate);
			} else {
				return ((PresentEndlessItemData)b).GetDate.CompareTo(((PresentEndlessItemData)a).GetDate);
			}
		});

		for(int i = 0; i < newDatas.Count; i++) {
			int index = i;
			this.AddDataWithoutResetUI(newDatas[index]);
		}
		this.ResetAllItemPosAndData();

		this.ShowGetButton(isShowUnAcquiredList);
	}

	public void SortNowList() {
	}

	/// <summary>
	/// Removes only the first row whose present id matches; with no match the list is left
	/// unchanged.
	/// </summary>
	public void RemoveItem(PresentEndlessItemData itemData) {
		int index = -1;
		for(int i = 0; i < this.Datas.Count; i++) {
			if(itemData.PresentInfo.id == ((PresentEndlessItemData)this.Datas[i]).PresentInfo.id) {
				index = i;
				break;
			}
		}
		if(0 <= index) {
			this.RemoveData(index);
		}
	}

	//========================================

	private static List<EndlessListItemData> CreateListItemData(List<PresentInfo> datas, bool isShowUnAcquiredList) {
		var result = new List<EndlessListItemData>();
		for(int i = 0; i < datas.Count; i++) {
			result.Add(new PresentEndlessItemData(datas[i], isShowUnAcquiredList, false));
		}
		return result;
	}

	private void ShowGetButton(bool isShow) {
		// Every item is cast to PresentEndlessItem, so this list must hold only that row type.
		foreach(var item in this.Items) {
			((PresentEndlessItem)item).ShowGetButton(isShow);
		}
	}
}
