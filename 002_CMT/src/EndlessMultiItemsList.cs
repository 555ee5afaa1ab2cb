/*
 * A variant of EndlessList that clones one of several prefabs, chosen by itemPrefabIndex, and uses
 * no header. Its Init replaces the base setup rather than calling it, so header is never set and
 * headerHeight stays 0. The viewport is therefore onePageCount item heights. ChangeItem switches
 * the prefab and height for items created afterwards, while existing items keep their prefab.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 無限スクロールリストの進化br型（複数のアイテムの種類を切り替えるのに使用）
/// </summary>
public class EndlessMultiItemsList : EndlessList
{

    // インスペクター //
    [SerializeField, Header("ItemPrefabを複数使用する場合はこちらに登録してください")] protected List<GameObject> itemPrefabList = null;
    protected int itemPrefabIndex = 0;


    // プライベート //
    /// <summary>
    /// 初期化
    /// </summary>
    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        //（OnClickをリストから外す為）アイテムの生成時に使用する要素を変更
        ChangeItemInit(onClick);

        //全てのアイテムを非表示
        itemPrefabList.ForEach(i => i.SetActive(false));
        // scrollbar is used without a null check, so it must be assigned.
        scrollbar.gameObject.SetActive(false);
    }

    /// <summary>
    /// アイテム生成時に使用するものを変える為の初期化
    /// </summary>
    private void ChangeItemInit(EndlessListItem.OnClickDel onClick)
    {
        this.onClick = onClick;
        this.itemHeight = this.itemPrefabList[this.itemPrefabIndex].GetComponent<RectTransform>().rect.height;
        // With no header, this is purely onePageCount times the chosen prefab's height.
        this.viewportHeight = this.onePageCount * itemHeight;
    }

    /// <summary>
    /// アイテムの生成
    /// </summary>
    protected override EndlessListItem CreateItem(EndlessListItemData data)
    {
        EndlessListItem item = null;
        item = Instantiate(this.itemPrefabList[this.itemPrefabIndex]).GetComponent<EndlessListItem>();
        item.Init();

        if (OnItemCreate != null)
        {
            OnItemCreate(item);
        }

        item.SetData(data, datas.Count - 1);
        item.transform.SetParent(this.itemPrefabList[this.itemPrefabIndex].transform.parent);
        item.transform.localPosition = this.itemPrefabList[this.itemPrefabIndex].transform.localPosition;
        item.transform.localScale = Vector3.one;
        item.gameObject.SetActive(true);

        item.OnClick += this.onClick;

        item.OnLongTap += this.onLongTap;

        var rectTransform = item.GetComponent<RectTransform>();

        var pos = rectTransform.anchoredPosition;
        // Stacks items with no header offset.
        pos.y = -items.Count * itemHeight;
        rectTransform.anchoredPosition = pos;

        items.Add(item);

        return item;
    }







    /// <summary>
    /// アイテムを切り替える
    /// </summary>
    public virtual void ChangeItem(EndlessListItem.OnClickDel onClick, int index)
    {
        // Choosing the current index returns early, so the onClick passed in is not stored.
        if (this.itemPrefabIndex == index)
        {
            return;
        }

        this.itemPrefabIndex = index;
        ChangeItemInit(onClick);
    }
}
