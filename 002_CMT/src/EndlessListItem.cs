/*
 * One slot of the recycled list. It stores its bound entry and index and moves by the distance
 * EndlessList passes in each frame. Once it scrolls beyond the visible area, it jumps to the
 * opposite end and rebinds to the entry onePageCount + 1 positions away. It also reports whether
 * the list has been pushed past either end, which EndlessList uses to stop motion and rebound.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 無限スクロールリストのアイテム
/// </summary>
public class EndlessListItem : MonoBehaviour
{
    public delegate void OnClickDel(EndlessListItem item);
    public delegate void OnItemDataSwitchDel(int dataIndex);
    public delegate void OnLongTapDel(int index);


    protected int dataIndex = 0;
    public OnLongTapDel OnLongTap;
    public OnClickDel OnClick;
    public OnItemDataSwitchDel OnLastItemDataSet;

    public Vector2 anchoredPosition { get { return RectTransform.anchoredPosition; } }
    public RectTransform RectTransform { get; set; }
    public int DataIndex { get { return dataIndex; } }
    public EndlessListItemData Data { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Init()
    {
        // Init must run before any movement or out check, because those all use the RectTransform
        // cached here.
        RectTransform = GetComponent<RectTransform>();
    }

    /// <summary>
    /// 引数で指定された座標に数フレームかけて戻る
    /// </summary>
	public virtual void Back(float target)
    {
        float y = RectTransform.anchoredPosition.y;
        // Each call covers 99% of the remaining distance to the target.
        y = Mathf.Lerp(y, target, 0.99f);
        RectTransform.anchoredPosition = new Vector2(anchoredPosition.x, y);
    }

    /// <summary>
    /// リストのはみ出しをチェックし、はみ出しステータスを返す
    /// </summary>
	public virtual OutStatus IsOut_ItemLessThenOnePage(float outLimitDis, float viewportWidth, int allDatasCount, float itemHeight)
    {
        float y = RectTransform.anchoredPosition.y;
        // This is the resting y of the last entry's slot. Example: 4 entries of height 100 give
        // -300.
        float allItemFieldHeight = (itemHeight * (allDatasCount - 1));

        // 下スクロールに対する戻し値
        if (y - outLimitDis > 0)
        {
            return OutStatus.UpOut;
        }

        // 上スクロールに対する戻し値
        if (y + outLimitDis < -(allItemFieldHeight))
        {
            return OutStatus.DownOut;
        }

        return OutStatus.None;
    }

    /// <summary>
    /// リストのはみ出しをチェックし、はみ出しステータスを返す
    /// </summary>
	public virtual OutStatus IsOut(float outLimitDis, float viewportHeight, int onePageCount, int allDatasCount)
    {
        float y = RectTransform.anchoredPosition.y;

        // Only reports a real end. The item must be past the top, or bottom, and no entry may
        // exist onePageCount + 1 further on, so it cannot wrap.
        if (y - outLimitDis > RectTransform.rect.height)
        {
            if (IsIndexOut(this.dataIndex + (onePageCount + 1), allDatasCount))
            {
                return OutStatus.UpOut;
            }
        }
        else if (y + outLimitDis < -viewportHeight)
        {
            if (IsIndexOut(this.dataIndex - (onePageCount + 1), allDatasCount))
            {
                return OutStatus.DownOut;
            }
        }

        return OutStatus.None;
    }

    /// <summary>
    /// PBヘッダー特殊更新
    /// </summary>
	public virtual void PBHeaderUpdate(float moveDis)
    {
        if (moveDis == 0f)
        {
            return;
        }

        RectTransform.anchoredPosition = new Vector2(anchoredPosition.x, RectTransform.anchoredPosition.y + moveDis);
    }

    /// <summary>
    /// PBリストアイテム特殊更新
    /// </summary>
	public virtual void PBLIUpdate(float moveDis, float viewportHeight, int onePageCount, List<EndlessListItemData> allDatas)
    {
        if (moveDis == 0f)
        {
            return;
        }

        float y = RectTransform.anchoredPosition.y;

        // 要素を入れ替える
        if (y > RectTransform.rect.height)
        {
            if (IsIndexOut(this.dataIndex + (onePageCount + 1), allDatas.Count) == false)
            {
                y += -(viewportHeight + RectTransform.rect.height);
                UpdateData(allDatas, this.dataIndex + (onePageCount + 1));

                if (OnLastItemDataSet != null)
                {
                    OnLastItemDataSet(DataIndex);
                }
            }
        }
        else if (y < -viewportHeight)
        {
            // This is the mirror of the upward case. An item below the viewport moves up by
            // viewportHeight plus its height and binds to the entry onePageCount + 1 positions
            // earlier, but only if that index exists.
            if (IsIndexOut(this.dataIndex - (onePageCount + 1), allDatas.Count) == false)
            {
                y += (viewportHeight + RectTransform.rect.height);
                UpdateData(allDatas, this.dataIndex - (onePageCount + 1));
            }
        }

        // The frame's move is added after any wrap.
        RectTransform.anchoredPosition = new Vector2(anchoredPosition.x, y + moveDis);
    }

    /// <summary>
    /// データを設定し、データに基づいてオブジェクトの配置を更新
    /// </summary>
    public virtual void SetData(EndlessListItemData data, int dataIndex)
    {
        this.dataIndex = dataIndex;
        this.Data = data;
    }

    /// <summary>
    /// 引数で指定された情報でアイテムを更新
    /// </summary>
    public void UpdateData(List<EndlessListItemData> allDatas, int newDataIndex)
    {
        // Wraps an out-of-range index once into range. Example with 10 entries: -1 becomes 9, and
        // 10 becomes 0.
        this.dataIndex = newDataIndex;
        if (this.DataIndex < 0)
        {
            this.dataIndex += allDatas.Count;
        }
        else if (this.DataIndex >= allDatas.Count)
        {
            this.dataIndex -= allDatas.Count;
        }

        SetData(allDatas[this.DataIndex], this.DataIndex);
    }

    /// <summary>
    /// 渡されたデータがリストの範囲外か調べる
    /// </summary>
    protected bool IsIndexOut(int dataIndex, int allDatasCount)
    {
        if (dataIndex < 0)
        {
            return true;
        }

        if (dataIndex >= allDatasCount)
        {
            return true;
        }

        return false;
    }

    public void OnClickItem()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

    /// <summary>
    /// UpOut means the items have been pushed up past the top end, and DownOut means past the
    /// bottom end.
    /// </summary>
    public enum OutStatus
    {
        None,
        UpOut,
        DownOut
    }
}
