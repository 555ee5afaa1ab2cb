/*
 * Vertical endless list of friend ranking rows. ClearAndAddDatas wraps each RankingInfo in item
 * data and lays the rows out once at the end. CreateItem builds each new row from the prefab and
 * stacks it one itemHeight below the previous row. The two Set methods then update every existing
 * row.
 */
using System;
using System.Collections.Generic;

public class RankingFriendEndlessList : EndlessList {

	public override void Init(EndlessListItem.OnClickDel onClick)
	{
		base.Init(onClick);
	}

	public void ClearAndAddDatas(List<RankingInfo> rankingInfoList)
	{
		// A null list returns before clearing, so the current rows stay. An empty list clears
		// them.
		if(rankingInfoList == null) return;

		ClearAllItem();

		foreach(var info in rankingInfoList)
		{
			var data = new FriendRankingEndlessListItemData(){
				RankingInfo = info
			};
			AddDataWithoutResetUI(data);
		}
		ResetAllItemPosAndData();
	}

	protected override EndlessListItem CreateItem(EndlessListItemData data)
	{
		TouchScrollEndlessListItem child_item = null;
		child_item = UnityEngine.Object.Instantiate(this.itemPrefab).GetComponent<TouchScrollEndlessListItem>();
		child_item.Init();
		child_item.SetTouchScrollRect(this);

		if (this.OnItemCreate != null)
		{
			this.OnItemCreate(child_item);
		}
		// The new row is bound to the last index in datas.
		child_item.SetData(data, this.datas.Count - 1);

		child_item.transform.SetParent(this.itemPrefab.transform.parent);
		child_item.transform.localPosition = this.itemPrefab.transform.localPosition;
		child_item.transform.localScale = UnityEngine.Vector3.one;
		child_item.gameObject.SetActive(true);
		child_item.OnClick += onClick;
		child_item.OnLongTap += onLongTap;

		// 移動する場所を決定
		UnityEngine.RectTransform rt = child_item.GetComponent<UnityEngine.RectTransform>();
		UnityEngine.Vector2 pos = rt.anchoredPosition;
		// Row n (counting from 0) goes to y = -n * itemHeight, so with itemHeight 100 the third
		// row lands at -200.
		pos.y = -this.items.Count * this.itemHeight;
		rt.anchoredPosition = pos;

		this.items.Add(child_item);
		return child_item;
	}

	public void SetTargetIcon(int rankingTypeID)
	{
		// The cast requires every row to be a FriendRankingEndlessListItem, or
		// InvalidCastException is thrown.
		foreach(FriendRankingEndlessListItem item in items)
		{
			item.SetTargetIcon(rankingTypeID);
		}
	}

	public void SetMyFrame(int myUserID)
	{
		// Only the row whose userID matches gets the frame. All other rows are switched off, so a
		// frame set earlier does not linger.
		foreach(FriendRankingEndlessListItem item in items)
		{
			// 自分の場合のみフレーム表示
			if(item.userID == myUserID)
			{
				item.SetFrameActive(true);
			}
			else
			{
				item.SetFrameActive(false);
			}
		}
	}
}
