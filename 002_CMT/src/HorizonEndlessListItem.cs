/*
 * Horizontal item view for HorizonEndlessList that moves along anchoredPosition.x and recycles
 * itself. When PBLIUpdate or UpdatePage carries the view past -viewportWidth, it jumps right by
 * viewportWidth plus its own width and takes the data onePageCount + 1 entries later. Past its own
 * width on the right, it jumps back the same distance and takes the data that many entries
 * earlier. Either jump happens only if the target index exists.
 */
using UnityEngine;

public class HorizonEndlessListItem : EndlessListItem {

	//各方向へ自動スクロールした時の処理的なアレ（bound）
	public override void Back (float target)
	{
		float tmpY = RectTransform.anchoredPosition.x;
		// A lerp factor of 0.99 moves the view almost all the way to target in one call.
		tmpY = Mathf.Lerp (tmpY, target, 0.99f);
		RectTransform.anchoredPosition = new Vector2 (tmpY, anchoredPosition.y);
	}

	//アイテム全部で第一回画面のサイズ以下だった時用のcheck
	public override OutStatus IsOut_ItemLessThenOnePage (float outLimitDis,float viewportHeight, int allDatasCount, float itemWidth)
	{
		// The allowed range runs from 0 to -(itemWidth × (count - 1)), widened by outLimitDis. For
		// example, 4 entries with a width of 100 and a limit of 80 give UpOut above 80 and DownOut
		// below -380.
		float tmp = RectTransform.anchoredPosition.x;
		float tmpEnd = itemWidth * (allDatasCount - 1);

		if (tmp - outLimitDis > 0) {
			return OutStatus.UpOut;
		} else if (tmp + outLimitDis < -tmpEnd) {
			return OutStatus.DownOut;
		}

		return OutStatus.None;
	}

	//各方向で画面外に出たどうかのcheck
	public override OutStatus IsOut(float outLimitDis,float viewportWidth, int onePageCount, int allDatasCount)
	{
		float tmp = RectTransform.anchoredPosition.x;

		if (tmp - outLimitDis > RectTransform.rect.width) {
			// The view is reported as out only when there is no data to wrap to on that side.
			if (IsIndexOut (dataIndex - (onePageCount+1), allDatasCount)) {
				return OutStatus.UpOut;
			}
		} else if (tmp + outLimitDis < -viewportWidth) {
			if (IsIndexOut (dataIndex + (onePageCount+1), allDatasCount)) {
				return OutStatus.DownOut;
			}
		}
		return OutStatus.None;
	}

	public override void PBLIUpdate(float moveDis, float viewportWidth, int onePageCount, System.Collections.Generic.List<EndlessListItemData> allDatas)
	{
		if (moveDis == 0) {
			return;
		}
		float tmp = RectTransform.anchoredPosition.x;
		if (tmp < -viewportWidth) {
			if (!IsIndexOut (dataIndex + (onePageCount+1), allDatas.Count)) {
				// Example: with a width of 100, 6 per page and a viewport of 600, a view at -610
				// moves to 90 and its data index goes from 3 to 10, and then moveDis is added.
				tmp += viewportWidth;
				tmp += RectTransform.rect.width;
				UpdateData (allDatas, dataIndex + (onePageCount+1));
				//TouchScrollEndlessList内でやっている読み込み処理
				if (OnLastItemDataSet != null) {

					OnLastItemDataSet (DataIndex);
				}
			}
		} else if (tmp > RectTransform.rect.width) {
			if (!IsIndexOut (dataIndex - (onePageCount+1), allDatas.Count)) {
				tmp += -(viewportWidth + RectTransform.rect.width);
				UpdateData (allDatas, dataIndex - (onePageCount+1));
			}
		}
		RectTransform.anchoredPosition = new Vector2 (tmp + moveDis, anchoredPosition.y);
	}

	public virtual void UpdatePage(float moveDis, float viewportWidth, int onePageCount, System.Collections.Generic.List<EndlessListItemData> allDatas)
	{
		if (moveDis == 0) {
			return;
		}

		// Unlike PBLIUpdate, the move is applied before the wrap check and the bounds are
		// inclusive, so a full-page move landing exactly on a bound still wraps.
		RectTransform.anchoredPosition = new Vector2 (RectTransform.anchoredPosition.x + moveDis, anchoredPosition.y);

		float tmp = RectTransform.anchoredPosition.x;
		if (tmp <= -viewportWidth) {
			if (!IsIndexOut (dataIndex + (onePageCount+1), allDatas.Count)) {
				tmp += viewportWidth;
				tmp += RectTransform.rect.width;

				UpdateData (allDatas, dataIndex + (onePageCount+1));
				//TouchScrollEndlessList内でやっている読み込み処理
				if (OnLastItemDataSet != null) {

					OnLastItemDataSet (DataIndex);
				}
			}
		} else if (tmp >= RectTransform.rect.width) {
			if (!IsIndexOut (dataIndex - (onePageCount+1), allDatas.Count)) {
				tmp += -(viewportWidth + RectTransform.rect.width);
				UpdateData (allDatas, dataIndex - (onePageCount+1));
			}
		}

		RectTransform.anchoredPosition =  new Vector2 (tmp, anchoredPosition.y);
	}


}
