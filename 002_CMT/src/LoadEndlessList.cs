/*
 * An endless list that takes new rows appended in batches and reports when the user drags past its
 * end. AddDataAtTheEnd adds every row first and then repositions the visible items once. Update
 * raises OnOverListEnd and OnReachListEnd from the drag overscroll, and ReboundUpdate raises
 * OnReachListEnd again during the bounce back. ForbidInput freezes all scrolling, including the
 * base list's update.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 表示用リストデータを読み込みながら作る無限ループリスト
/// </summary>
public class LoadEndlessList : EndlessList
{
	public int DataCount { get { return datas.Count; } }

	public NoParameterDel OnOverListEnd;// リストの最後を越してしまった時に走る処理
	public Vector3ParameterDel OnReachListEnd;// リストの最後についた時に走る処理

	private bool isForbid = false;//操作禁止


	public override void Init(EndlessListItem.OnClickDel onClick)
	{
		base.Init(onClick);
		// Overscroll is capped at one item height, and the far threshold in Update is measured
		// against this cap.
		MaxOutDis = itemHeight;
	}

	/// <summary>
	/// リストの最後にデータをまとめて追加
	/// </summary>
	public void AddDataAtTheEnd(List<EndlessListItemData> datas)
	{
		if (datas.Count == 0) return;

		int oldDataCount = this.datas.Count;
		for (int i = 0; i < datas.Count; i++) AddDataWithoutResetUI(datas[i]);

		ResetAllItemPosAfterAddData(oldDataCount);
	}

	/// <summary>
	/// Dataを追加した後のResetを行う
	/// </summary>
	public void ResetAllItemPosAfterAddData(int lastDataCount)
	{
		nowInertia = 0;
		// With 20 old rows, 5 per page and five items, display starts at index 16, so the slots
		// show rows 16 to 20 at y 0, -itemHeight and so on.
		int nowDisplayIndex = lastDataCount + 1 - onePageCount;// 今のデータは一つ存在しているので+1
		if (nowDisplayIndex < 0) nowDisplayIndex = 0;

		for (int i = 0; i < items.Count; i++)
		{
			if (nowDisplayIndex < datas.Count)
			{
				items[i].SetData(datas[nowDisplayIndex], nowDisplayIndex);
				nowDisplayIndex++;
				// 表示よりアイテムがもし少ない時はマイナスしてしまうので、補正
				items[i].RectTransform.anchoredPosition = new Vector2(items[i].RectTransform.anchoredPosition.x, -i * itemHeight);
			}
			else
			{
				int countOver = nowDisplayIndex - (onePageCount + 1);// 今のデータは一つ存在しているので+1
				items[i].SetData(datas[countOver], countOver);
				items[i].RectTransform.anchoredPosition = new Vector2(items[i].RectTransform.anchoredPosition.x, 1 * itemHeight);
			}
		}
	}
	public void ForbidInput(bool isForbid)
	{
		this.isForbid = isForbid;
		nowInertia = 0;
	}

	protected override void Update()
	{
		if(isForbid) return;
		base.Update();

		// ドラッグ中の処理
		if (isInDrag)
		{
			EndlessListItem.OutStatus nowOutStatus;
			// Both thresholds are checked on every drag frame, so both callbacks can fire in the
			// same frame.
			nowOutStatus = CheckOut(MaxOutDis - 2);
			if (nowOutStatus == EndlessListItem.OutStatus.UpOut && OnOverListEnd != null)
				OnOverListEnd();

			nowOutStatus = CheckOut(61 - 50);
			if (nowOutStatus == EndlessListItem.OutStatus.UpOut && OnReachListEnd != null)
				OnReachListEnd(GetBottomItemPos());
		}
	}

	protected override void ReboundUpdate(EndlessListItem.OutStatus os)
	{
		base.ReboundUpdate(os);

		if (os == EndlessListItem.OutStatus.UpOut && OnReachListEnd != null)
			OnReachListEnd(GetBottomItemPos());
	}

	private Vector3 GetBottomItemPos()
	{
		// Returns the lowest item in world space; the list must hold at least one item.
		Vector3 bottom = items[0].transform.position;
		foreach (EndlessListItem item in items)
		{
			if (item.transform.position.y < bottom.y) bottom = item.transform.position;
		}
		return bottom;
	}
}
