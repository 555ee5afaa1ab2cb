/*
 * Horizontal endless list of worlds that snaps to one item after a swipe.
 * AdjustmentItemCenterPosition picks a target item from the swipe direction. It falls back to the
 * item nearest the center when that target sits at 0 or beyond two thirds of the viewport. It then
 * updates all items and the scroll bar with the target offset and asks the WorldListNode to reload
 * stages for the chosen world.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// ワールド選択用の横スクロールEndlessList
/// </summary>
public class WorldSelectEndlessList : HorizonEndlessList {
	private WorldListNode m_WorldListNode;

	public void SetWorldListNodeInstance(WorldListNode worldListNode)
	{
		m_WorldListNode = worldListNode;
	}

	/// <summary>
	/// データのクリア
	/// </summary>
	/// <param name="infoList"></param>
	public void ClearAndAddDatas(List<WorldSelectUIInfo> infoList)
	{
		if(infoList == null) return;

		ClearAllItem();

		foreach(var info in infoList)
		{
			var data = new WorldSelectEndlessListItemData(){
				WorldSelectUIInfo = info
			};
			AddDataWithoutResetUI(data);
		}
	}

	/// <summary>
	/// Itemのセンター位置調整
	/// </summary>
	/// <param name="endPoint"></param>
	public override void AdjustmentItemCenterPosition(PointerEventData endPoint)
	{
		if(items == null) return;

		// 開始位置と終了位置が同じ場合は処理終了
		if(endPoint.position.x == startPos.x)
		{
			// A swipe with no horizontal distance leaves the items where they are.
			return;
		}

		// 移動方向を判別 : 左移動=true 右移動=false
		bool moveLeft = (endPoint.position.x < startPos.x);

		// 基準位置を決める
		float defPos = 0;
		// 基準位置のindex
		int defPosIndex = 0;
		// 一番最初に来るデータ探す
		bool isTop = true;
		// For example, on a left swipe with items at x -300, 150 and 450, the candidate is 150.
		for(int i = 0; i < items.Count; i++)
		{
			float itemPos = items[i].RectTransform.anchoredPosition.x;

			// 移動方向に合わせて位置を変える情報までスキップ
			if( moveLeft && itemPos < 0 ) continue;
			// A left swipe looks only at items at x >= 0, and a right swipe only at items at x <=
			// 0.
			if(!moveLeft && itemPos > 0 ) continue;

			// 一番最初に来るデータなら設定
			if(isTop)
			{
				defPos = itemPos;
				defPosIndex = items[i].DataIndex;
				isTop = false;
			}
			// 以降のデータは一番比較
			else
			{
				// 左移動 一番はじからさがす
				if(moveLeft && defPos > itemPos){
					// Keeps the candidate closest to the center on the side that is being swiped
					// in.
					defPos = itemPos;
					defPosIndex = items[i].DataIndex;
				}
				// 右移動 一番終わりから探す
				if(!moveLeft && defPos < itemPos){
					defPos = itemPos;
					defPosIndex = items[i].DataIndex;
				}
			}
		}

		// ３分の２スワイプ移動していたら元に戻す
		if(defPos == 0 || Mathf.Abs(defPos) > viewportWidth * 2/3)
		{
			// With viewportWidth 900 the limit is 600. A candidate at 650, or exactly at 0, is
			// replaced by the item with the smallest absolute x.
			defPos = items[0].RectTransform.anchoredPosition.x;
			defPosIndex = items[0].DataIndex;
			for(int i = 1; i < items.Count; i++)
			{
				float compBefore = Mathf.Abs(defPos);
				float compert = Mathf.Abs(items[i].RectTransform.anchoredPosition.x);
				if(compert < compBefore)
				{
					defPos = items[i].RectTransform.anchoredPosition.x;
					defPosIndex = items[i].DataIndex;
				}
			}
		}

		// Item更新
		for(int itemListCnt = 0; itemListCnt < items.Count; itemListCnt++)
		{
			// Every item gets -defPos, the negated offset of the chosen item.
			items[itemListCnt].PBLIUpdate(-defPos, 
				viewportWidth, 
				onePageCount, 
				datas);
		}

		// スクロールバー調整
		UpdateBarPos(-defPos);

		if(m_WorldListNode != null)
		{
			// DataIndex counts from 0, so +1 passes a number that counts from 1.
			m_WorldListNode.ReSetStageList(defPosIndex + 1);
		}

		// スワイプ情報を初期化
		this.nowInertia = 0;
	}
}
