/*
 * Vertical endless list for stage selection. ClearAndAddDatas replaces all data with one
 * StageSelectEndlessListItemData per info and lays the rows out once at the end. CreateItem
 * instantiates a row from the prefab, wires its click and long-tap handlers, and parents it beside
 * the prefab.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// エンドレスリスト
/// </summary>
public class StageSelectEndlessList : EndlessList {

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="onClick"></param>
	public override void Init(EndlessListItem.OnClickDel onClick)
	{
		base.Init(onClick);
	}

	/// <summary>
	/// データのクリア
	/// </summary>
	/// <param name="infoList"></param>
	public void ClearAndAddDatas(List<StageSelectUIInfo> infoList)
	{
		// A null list returns before clearing, so the current rows stay. An empty list clears
		// them.
		if(infoList == null) return;

		ClearAllItem();

		foreach(var info in infoList)
		{
			StageSelectEndlessListItemData data = new StageSelectEndlessListItemData(){
				StageSelectUIInfo = info
			};
			AddDataWithoutResetUI(data);
		}
		ResetAllItemPosAndData();
	}

	/// <summary>
	/// アイテムの生成
	/// </summary>
	/// <param name="data"></param>
	/// <returns></returns>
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
		// The new row is bound to the last index in datas, so its data must already be appended.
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
		// Each new row sits one itemHeight below the previous row. With items.Count 3 and
		// itemHeight 120, the fourth row lands at y = -360.
		pos.y = -this.items.Count * this.itemHeight;
		rt.anchoredPosition = pos;

		this.items.Add(child_item);
		return child_item;
	}
}
