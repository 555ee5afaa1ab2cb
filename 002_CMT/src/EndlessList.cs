/*
 * Shows a long vertical list by recycling a small pool of item objects over a larger list of data
 * entries. Init reads heights from the prefabs. AddData or AddDataWithoutResetUI append entries
 * and create items until the pool holds onePageCount + 1 objects; ResetAllItemPosAndData then
 * rebinds the pool to the first entries and stacks it from the top. Drag events turn pointer
 * motion into nowInertia. Each frame, Update decays that inertia and moves the header and every
 * item by the same distance; items wrap to the other end, motion past the ends is stopped, and the
 * list is pulled back after release. The scrollbar's value is written here but never read back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 無限スクロールリスト
/// </summary>
public class EndlessList : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler, IPointerDownHandler
{
    [SerializeField]
    protected GameObject headerPrefab = null;
    [SerializeField]
    protected GameObject itemPrefab = null;
    [SerializeField]
    protected Scrollbar scrollbar = null;
    [SerializeField]
    protected bool isForceDispScrollbar = false;
    [SerializeField]
    protected bool isRockScrollListInPage = false;


    public delegate void OnItemCreateDel(EndlessListItem newItem);

    /// <summary>
    /// Holds every entry and may be far longer than items, which covers only the visible window
    /// plus one slot.
    /// </summary>
    protected List<EndlessListItemData> datas = new List<EndlessListItemData>();

    /// <summary>
    /// Holds at most onePageCount + 1 objects, because the Add methods stop creating items at that
    /// count. The extra slot is what wraps from one end to the other while the rest stay visible.
    /// </summary>
    protected List<EndlessListItem> items = new List<EndlessListItem>();
    protected EndlessListItem header;

    protected float headerHeight;
    protected float itemHeight;
    public int onePageCount = 6;
    protected float viewportHeight;
    /// <summary>
    /// This amount is subtracted from the inertia magnitude once per frame and is not scaled by
    /// deltaTime, so the time a fling takes to stop depends on the frame rate.
    /// </summary>
    public float Resistance = 10.0f;         // 横移動抵抗値
    public float ScrollSensitivity = 80.0f;   // スクロール感度
    public float MaxInertia = 1400.0f;        // 最大慣性値
    public float MaxOutDis = 80.0f;          // 左右スクロール限度値
    public float Rebound = 5.0f;        // 跳ね返り値
    public float BarMinSize = 0.1f;     // スクロールバーの最小サイズ
    public float BarMaxSize = 0.9f;     // スクロールバーの最大サイズ
    public int minSizeBarToItemCount = 30;   // スクロールバーの最小サイズにする為のリストのアイテム数
    /// <summary>
    /// Scroll velocity in UI units per second. Positive values move items upward, and Update
    /// multiplies it by Time.deltaTime to get each frame's step.
    /// </summary>
    protected float nowInertia;          // 渡された慣性値

    protected EndlessListItem.OnClickDel onClick;
    protected EndlessListItem.OnLongTapDel onLongTap;
    public EndlessListItem.OnItemDataSwitchDel OnLastItemDataSet;
    public OnItemCreateDel OnItemCreate;

    [SerializeField]
    private RectTransform content;
    public List<EndlessListItemData> Datas { get { return datas; } }
    public List<EndlessListItem> Items { get { return items; } }
    public RectTransform Content { get { return content; } }

    /// <summary>
    /// Pointer position at the previous drag event, used as the base for the next delta.
    /// </summary>
    protected Vector2 lastPos;
    private float downTime;
    /// <summary>
    /// While true, Update skips the rebound, so the user can hold the list past its ends.
    /// </summary>
    protected bool isInDrag = false;

    /// <summary>
    /// Sum of every distance passed to UpdateBarPos since the scrollbar was last reset. It becomes
    /// the scrollbar position.
    /// </summary>
    private float nowDis;




    // パブリック //
    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Init(EndlessListItem.OnClickDel onClick)
    {
        // Init must run before any AddData call, because CreateItem and all position maths read
        // itemHeight and headerHeight, which are set here.
        this.onClick = onClick;

        if (headerPrefab != null)
        {
            headerHeight = this.headerPrefab.GetComponent<RectTransform>().rect.height;

            // ヘッダー用セットアップ
            header = this.headerPrefab.GetComponent<EndlessListItem>();
            if (header != null)
            {
                header.Init();
            }
        }
        // リストアイテムのセットアップ
        itemHeight = this.itemPrefab.GetComponent<RectTransform>().rect.height;
        // Example: onePageCount 6, itemHeight 100 and headerHeight 50 give a viewportHeight of
        // 650.
        viewportHeight = onePageCount * itemHeight + headerHeight;

        // The template is hidden so that only its clones appear in the list.
        this.itemPrefab.SetActive(false);
        if (scrollbar != null)
        {
            scrollbar.gameObject.SetActive(false);
        }
    }

    public void AddLongTapEvent(EndlessListItem.OnLongTapDel onLongTap)
    {
        this.onLongTap = onLongTap;
    }

    /// <summary>
    /// リストにアイテムを追加し、必要ならインスタンス化
    /// </summary>
    /// <param name="data"></param>
    public void AddData(EndlessListItemData data)
    {
        datas.Add(data);

        // Example with onePageCount 6: the first seven entries each get a new item. From the
        // eighth entry on, no item is created and the whole pool is rebound and restacked from the
        // top instead.
        if (datas.Count <= (onePageCount + 1))
        {
            CreateItem(data);
        }
        else
        {
            ResetAllItemPosAndData();
        }
        // Stops any running fling whenever the data changes.
        nowInertia = 0;
    }

    /// <summary>
    /// リストにアイテムを追加し、必要ならインスタンス化、描画の更新はしない
    /// </summary>
    /// <param name="data"></param>
    public void AddDataWithoutResetUI(EndlessListItemData data)
    {
        datas.Add(data);

        // Unlike AddData, this neither restacks nor updates the scrollbar, so callers should run
        // ResetAllItemPosAndData once after a batch.
        if (datas.Count <= (onePageCount + 1))
        {
            CreateItem(data);
        }
        nowInertia = 0;
    }

    /// <summary>
    /// リストからアイテムを削除
    /// </summary>
    /// <param name="dataIndex"></param>
    public void RemoveData(int dataIndex)
    {
        // An out-of-range index or an empty pool leaves everything unchanged.
        if (dataIndex < 0 || dataIndex >= datas.Count || items.Count == 0)
        {
            return;
        }

        datas.RemoveAt(dataIndex);

        // If the remaining entries no longer fill the pool, the first datas.Count items are
        // rebound to indices 0 upward and the rest are destroyed; positions and scrollbar are left
        // untouched. Otherwise the whole pool is rebound and restacked from the top.
        if (datas.Count < items.Count)
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (i < datas.Count)
                {
                    items[i].SetData(datas[i], i);
                }
                else
                {
                    GameObject.Destroy(items[i].gameObject);
                    items[i] = null;
                    items.RemoveAt(i);
                    // Stepping back keeps the loop on the element that RemoveAt shifted into slot
                    // i.
                    i--;
                }
            }
        }
        else
        {
            ResetAllItemPosAndData();
        }
    }



    /// <summary>
    /// アイテムの生成
    /// </summary>
    protected virtual EndlessListItem CreateItem(EndlessListItemData data)
    {
        EndlessListItem item = null;
        item = Instantiate(this.itemPrefab).GetComponent<EndlessListItem>();
        item.Init();

        if (OnItemCreate != null)
        {
            OnItemCreate(item);
        }

        // The index is datas.Count - 1, so the entry must already be appended, as both Add methods
        // do before calling this.
        item.SetData(data, datas.Count - 1);
        item.transform.SetParent(this.itemPrefab.transform.parent);
        item.transform.localPosition = this.itemPrefab.transform.localPosition;
        item.transform.localScale = Vector3.one;
        item.gameObject.SetActive(true);

        // The handlers are copied when the item is created. Items created before a later Init or
        // AddLongTapEvent keep the old handlers.
        item.OnClick += this.onClick;

        item.OnLongTap += this.onLongTap;

        var rectTransform = item.GetComponent<RectTransform>();

        var pos = rectTransform.anchoredPosition;
        // Stacks each new item under the previous ones and below the header. Example: itemHeight
        // 100, headerHeight 50 and two existing items give y = -250.
        pos.y = -items.Count * itemHeight - headerHeight;
        rectTransform.anchoredPosition = pos;

        items.Add(item);

        return item;
    }

    /// <summary>
    /// アイテムを更新
    /// </summary>
    public void RefreshAllItem()
    {
        // Calls SetData again with each item's current binding, so an override of SetData can
        // redraw from it.
        foreach (var item in items)
        {
            item.SetData(item.Data, item.DataIndex);
        }
    }



    // プライベート //
    /// <summary>
    /// 更新
    /// </summary>
    protected virtual void Update()
    {
        if (datas.Count == 0)
        {
            return;
        }

        // 移動値を算出
        float pBValue = 0;
        // Shrinks the magnitude by Resistance while keeping the sign. Example: inertia 400 and
        // Resistance 10 leave 390, which at 60 fps moves the list about 6.5 units this frame.
        if (Mathf.Abs(nowInertia) > 0.0001f)
        {
            var abs = Mathf.Abs(nowInertia);
            abs = Mathf.Max(abs - Resistance, 0f);
            // A magnitude below Resistance stops at zero here rather than flipping the sign.
            nowInertia = abs * GetSign(nowInertia);
            pBValue = (nowInertia * Time.deltaTime);
        }
        else
        {
            nowInertia = 0;
        }


        // はみ出し時の処理
        var os = CheckOut(MaxOutDis);
        // If the list is past an end by more than MaxOutDis, motion that continues outward is
        // cancelled, while motion back toward the inside still passes.
        if (os != EndlessListItem.OutStatus.None)
        {
            if (os == EndlessListItem.OutStatus.UpOut && pBValue > 0f)
            {
                pBValue = 0f;
                nowInertia = 0f;
            }
            else if (os == EndlessListItem.OutStatus.DownOut && pBValue < 0f)
            {
                pBValue = 0f;
                nowInertia = 0f;
            }
        }

        // ドラッグしていないとき、はみ出したアイテムが規定距離以上はみ出していたら
        if (isInDrag == false)
        {
            // After release, an overshoot beyond 11 units triggers ReboundUpdate. This repeats
            // every frame until the overshoot is 11 units or less.
            var os2 = CheckOut(11f);
            if (os2 != EndlessListItem.OutStatus.None)
            {
                // 跳ね返りUpdate
                ReboundUpdate(os2);
            }
        }


        // The header, the items and the bar all move by the same pBValue. Items receive the
        // viewport height without the header as the distance at which they wrap.
        if (pBValue != 0)
        {
            if (header != null)
            {
                header.PBHeaderUpdate(pBValue);
            }

            // アイテム特殊更新
            for (int i = 0; i < items.Count; i++)
            {
                items[i].PBLIUpdate(pBValue, viewportHeight - headerHeight, onePageCount, datas);
            }

            // bar
            if (scrollbar != null)
            {
                // The bar position is only tracked while the bar is visible.
                if (scrollbar.gameObject.activeSelf == true)
                {
                    UpdateBarPos(pBValue);
                }
            }
        }
    }

    /// <summary>
    /// 上下行きすぎた際の跳ね返りUpdate
    /// </summary>
    protected virtual void ReboundUpdate(EndlessListItem.OutStatus os)
    {
        // Cancels the fling and moves everything a fixed Rebound per frame back inside: down for
        // UpOut, up for DownOut. Unlike Update, this passes the full viewportHeight, header
        // included, to the items.
        this.nowInertia = 0f;
        if (os == EndlessListItem.OutStatus.UpOut)
        {
            if (header != null)
            {
                header.PBHeaderUpdate(-Rebound);
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].PBLIUpdate(-Rebound, viewportHeight, onePageCount, datas);
            }
            UpdateBarPos(-Rebound);
        }
        else
        {
            if (header != null)
            {
                header.PBHeaderUpdate(Rebound);
            }
            for (int i = 0; i < items.Count; i++)
            {
                items[i].PBLIUpdate(Rebound, viewportHeight, onePageCount, datas);
            }
            UpdateBarPos(Rebound);
        }
    }

    /// <summary>
    /// はみ出しアイテムがあるか調べる
    /// </summary>
    /// <param name="outLimitDis"></param>
    /// <returns></returns>
    protected virtual EndlessListItem.OutStatus CheckOut(float outLimitDis)
    {
        EndlessListItem.OutStatus os = EndlessListItem.OutStatus.None;
        // When there are fewer entries than pool slots, each item is checked against the slot of
        // the last entry. Otherwise IsOut only reports an end that cannot wrap further. The status
        // of the first item that reports one is returned.
        if (datas.Count < (onePageCount + 1))
        {
            for (int i = 0; i < items.Count; i++)
            {
                os = items[i].IsOut_ItemLessThenOnePage(outLimitDis, viewportHeight, datas.Count, itemHeight);
                if (os != EndlessListItem.OutStatus.None)
                {
                    break;
                }
            }
        }
        else
        {
            for (int i = 0; i < items.Count; i++)
            {
                os = items[i].IsOut(outLimitDis, viewportHeight, onePageCount, datas.Count);
                if (os != EndlessListItem.OutStatus.None)
                {
                    break;
                }
            }
        }

        return os;
    }

    /// <summary>
    /// ドラッグ開始
    /// </summary>
    /// <param name="eventData"></param>
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Sets the start point for the first OnDrag delta.
        lastPos = eventData.position;
        isInDrag = true;
    }

    /// <summary>
    /// ドラッグ終了
    /// </summary>
    /// <param name="eventData"></param>
    public void OnEndDrag(PointerEventData eventData)
    {
        // 慣性値が一定以上なら値をクランプ
        if (nowInertia > MaxInertia)
        {
            nowInertia = MaxInertia;
        }
        if (nowInertia < -MaxInertia)
        {
            nowInertia = -MaxInertia;
        }

        isInDrag = false;
    }

    /// <summary>
    /// ドラッグ中継続的に実行される
    /// </summary>
    /// <param name="eventData"></param>
    public virtual void OnDrag(PointerEventData eventData)
    {
        // Dividing and then multiplying by Screen.height cancel out, leaving the pixel delta since
        // the previous event. Example: 5 px upward with ScrollSensitivity 80 gives 400, which is
        // under a MaxInertia of 1400.
        nowInertia = (eventData.position.y - lastPos.y) / Screen.height;
        nowInertia *= Screen.height;
        if (datas.Count <= onePageCount && isRockScrollListInPage)
        {
            nowInertia *= 0f;
        }
        else
        {
            nowInertia *= ScrollSensitivity;
        }

        // 慣性値が一定以上なら値をクランプ
        if (nowInertia > MaxInertia)
        {
            nowInertia = MaxInertia;
        }
        if (nowInertia < -MaxInertia)
        {
            nowInertia = -MaxInertia;
        }

        lastPos = eventData.position;
    }

    /// <summary>
    /// 指が触れた時
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Touching the list stops a running fling at once.
        nowInertia = 0f;
    }

    /// <summary>
    /// 数値の正負を取得
    /// </summary>
    /// <param name="f"></param>
    /// <returns></returns>
    protected float GetSign(float f)
    {
        if (f > 0.0f) return 1.0f;
        else if (f < 0.0f) return -1.0f;
        else return 0.0f;
    }

    /// <summary>
    /// すべてのアイテムの座標とデータをリセットする
    /// </summary>
    public virtual void ResetAllItemPosAndData()
    {
        this.nowInertia = 0f;
        for (int i = 0; i < items.Count; i++)
        {
            // Binds items[i] to datas[i]. This requires datas.Count >= items.Count, which the Add
            // methods and the else branch of RemoveData keep.
            items[i].SetData(datas[i], i);

            // Puts every item back in its starting slot under the header, as CreateItem placed it.
            items[i].RectTransform.anchoredPosition = new Vector2(items[i].RectTransform.anchoredPosition.x,
                -i * itemHeight - headerHeight);
        }

        ResetScrollbarWhenDataCountChange(datas.Count);
    }

    public void ClearAllItem()
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                GameObject.Destroy(items[i].gameObject);
                items[i] = null;
            }
        }
        // The header position and nowInertia are not reset here.
        datas.Clear();
        items.Clear();

        if (scrollbar != null)
        {
            scrollbar.gameObject.SetActive(false);
        }
    }

    public List<EndlessListItem> GetItemsSortByY()
    {
        // Works on a copy, so sorting does not reorder the pool itself.
        List<EndlessListItem> rItem = new List<EndlessListItem>(this.Items);
        rItem.Sort(new EndlessListItemSort());
        return rItem;
    }

    class EndlessListItemSort : IComparer<EndlessListItem>
    {
        /// <summary>
        /// Y座標の高さで比較
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public int Compare(EndlessListItem x, EndlessListItem y)
        {
            // Sorts by descending world y, so the topmost item comes first. The int cast makes
            // items less than one unit apart compare as equal.
            return (int)(y.transform.position.y - x.transform.position.y);
        }
    }

    /// <summary>
    /// データ数が変化した際、未追加なら何もしない　追加されていたらdataCountに応じてサイズを変化
    /// </summary>
    private void ResetScrollbarWhenDataCountChange(int dataCount)
    {
        if (scrollbar == null)
        {
            return;
        }

        // The scrollbar is hidden when every entry fits in one page, unless isForceDispScrollbar
        // is set.
        if (dataCount <= onePageCount && isForceDispScrollbar == false)
        {
            scrollbar.gameObject.SetActive(false);
            return;
        }

        // Size shrinks as entries grow. Example: 12 entries with minSizeBarToItemCount 30 give
        // 0.4, so the size is 0.6; 30 or more entries reach BarMinSize.
        var tmp = (float)datas.Count / (float)minSizeBarToItemCount;
        if (dataCount <= onePageCount && isForceDispScrollbar == true)
        {
            scrollbar.size = 1;
        }
        else
        {
            scrollbar.size = Mathf.Clamp(1f - tmp, BarMinSize, BarMaxSize);
        }

        scrollbar.gameObject.SetActive(true);
        // Returns the bar to the top to match the freshly restacked items.
        scrollbar.value = 0;
        this.nowDis = 0;
    }

    private void UpdateBarPos(float moveDis)
    {
        if (scrollbar == null)
        {
            return;
        }

        // Total scrollable distance. Example: 16 entries, onePageCount 6 and itemHeight 100 give
        // 1000, so an accumulated 250 sets the value to 0.25.
        float sumY = (datas.Count - onePageCount) * itemHeight;
        this.nowDis += moveDis;
        scrollbar.value = (nowDis / sumY);
    }
}
