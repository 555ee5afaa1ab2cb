/*
 * Fills an EndlessList with shop gem entries. ClearAndAddDatas wraps each ShopGemData in
 * GemSelectEndlessListItemData, creates pooled items without restacking after each one, gives
 * every pooled item the purchase callback, and then restacks the pool once.
 * CheckOverNumAndPaymentLimit forwards the check to each pooled item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 無料ガチャ画面での購入物を選択の無限スクロールリスト
/// </summary>
public class GemSelectEndlessList : EndlessList
{


    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
    }


    /// <summary>
    /// リストをクリアして新たに作り直す
    /// </summary>
    public void ClearAndAddDatas(List<ShopGemData> infoList, System.Action<ShopGemData, bool> onPurchaseCallback)
    {
        if (infoList == null)
        {
            // A null list leaves the current entries and items untouched.
            return;
        }

        ClearAllItem();
        foreach (var info in infoList)
        {
            var gItem = new GemSelectEndlessListItemData();
            gItem.ShopGemDataInfo = info;
            this.AddDataWithoutResetUI(gItem);
        }

        if (items != null)
        {
            // The cast requires every pooled item to be a GemSelectEndlessListItem. Only the
            // pooled items, at most onePageCount + 1, receive the callback, and they keep it when
            // rebound to other entries.
            items.ForEach(i => ((GemSelectEndlessListItem)i).SetCallBack(onPurchaseCallback));
        }

        // リストの要素にItemを紐づけ、スクロールになる為に必要な処理を行います
        this.ResetAllItemPosAndData();
    }

    /// <summary>
    /// リスト要素のタッチ可能なスクロールを生成
    /// </summary>
    protected override EndlessListItem CreateItem(EndlessListItemData data)
    {
        TouchScrollEndlessListItem item = null;
        item = Instantiate(this.itemPrefab).GetComponent<TouchScrollEndlessListItem>();
        item.Init();
        // Hands this list to the item before OnItemCreate runs.
        item.SetTouchScrollRect(this);


        if (OnItemCreate != null)
        {
            OnItemCreate(item);
        }

        item.SetData(data, datas.Count - 1);
        item.transform.SetParent(this.itemPrefab.transform.parent);
        item.transform.localPosition = this.itemPrefab.transform.localPosition;
        item.transform.localScale = Vector3.one;
        item.gameObject.SetActive(true);

        item.OnClick += this.onClick;

        item.OnLongTap += this.onLongTap;

        var rectTransform = item.GetComponent<RectTransform>();

        var pos = rectTransform.anchoredPosition;
        // No header offset is applied here, although the base Init still counts headerHeight in
        // viewportHeight when a header is assigned.
        pos.y = -items.Count * itemHeight;
        rectTransform.anchoredPosition = pos;

        items.Add(item);

        return item;
    }


    /// <summary>
    /// 購入個数がリミットを超えていなかをチェック
    /// リミットを超えていたら購入個数をリミット分に下げ
    /// 金額が足りない場合は購入個数をサーバーから受け取ったGemCanPurchaseNumで下げ
    /// </summary>
    public void CheckOverNumAndPaymentLimit()
    {
        if (items != null)
        {
            // Runs the check only on the pooled items, not on every entry.
            items.ForEach(i => ((GemSelectEndlessListItem)i).CheckOverNumAndPaymentLimit());
        }
    }
}


//-- 各ガチャ専用アイテムデータ定義 --

public class GemSelectEndlessListItemData : EndlessListItemData
{
    /// <summary>
    /// ClearAndAddDatas sets this once for each entry it wraps.
    /// </summary>
    public ShopGemData ShopGemDataInfo = null;
}
