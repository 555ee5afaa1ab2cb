/*
 * Keeps the user's items grouped by ItemType, with one list per enum value except None, built up
 * front in the constructor so later indexing finds a list for each such type. UpdateUserItemData
 * replaces whole type lists from incoming data, and the count methods read the first entry whose
 * obj_id matches. Puzzle counts also subtract a locally kept tally of items used, which
 * PuzzleUsedItemCountUp, PuzzleUsedItemCountDown and ClearPuzzleUsedItemCount adjust independently
 * of the stored lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ユーザのアイテム状況データを一元管理
/// </summary>
public class UserItemData
{
    /// <summary>
    /// ユーザーアイテムリスト
    /// </summary>
    private Dictionary<ItemType, List<UserItem>> itemsPerItemType;

    /// <summary>
    /// パズル使用済みアイテムカウント
    /// （パズル画面中に使用したアイテムはゲームデータ内には即時保持するので、
    /// 返すデータは差分計算しないといけない＝全リセットされるから使用可能数からの減算分の値でいいので）
    /// </summary>
    private Dictionary<PuzzleItem, int> usedPuzzleItemCount = new Dictionary<PuzzleItem, int>(new PuzzleItemCompare());


    /// <summary>
    /// コンストラクタ
    /// </summary>
    public UserItemData()
    {
        // ItemType数分作る
        itemsPerItemType = new Dictionary<ItemType, List<UserItem>>(new ItemTypeCompare());
        // Every ItemType value other than None gets an empty list, so indexing with None or an
        // undefined type throws KeyNotFoundException.
        foreach (var t in Enum.GetValues(typeof(ItemType)))
        {
            if ((ItemType)t == ItemType.None)
                continue;

            itemsPerItemType[(ItemType)t] = new List<UserItem>();
        }
    }


    /// <summary>
    /// ユーザーアイテム情報の更新
    /// </summary>
    /// <param name="userItemList"></param>
    public void UpdateUserItemData(List<UserItem> userItemList)
    {
        // Holds the distinct types present in the input: each is cleared and refilled, while types
        // absent from the input keep their old items. Example: stored Medal and Ticket items with
        // input holding only Ticket items replaces Ticket and leaves Medal; an empty input changes
        // nothing.
        List<int> notUpdatedTypes =
                    userItemList.Select(x => x.item_type)
                    .Distinct()
                    .ToList();

        foreach (var t in notUpdatedTypes)
        {
            ClearUserItemsByType((ItemType)t);
        }

        // 新規アイテム群を追加
        foreach (var item in userItemList)
        {
            ItemType itemType = (ItemType)item.item_type;
            // Each list named in the input was cleared above, so every incoming item is appended,
            // duplicates included.
            itemsPerItemType[itemType].Add(item);
        }
    }

    /// <summary>
    /// 指定したタイプのアイテムを更新・取得する
    /// </summary>
    /// <param name="type">アイテムタイプ</param>
    /// <returns></returns>
    public List<UserItem> FetchUserItems(ItemType type)
    {
        // Returns the stored list itself, so changes the caller makes alter this data.
        return itemsPerItemType[type];
    }

    /// <summary>
    /// 指定したタイプのアイテムをクリアする
    /// </summary>
    /// <param name="type">アイテムタイプ</param>
    /// <returns>True:クリアしました。</returns>
    private bool ClearUserItemsByType(ItemType type)
    {
        itemsPerItemType[type].Clear();

        return true;
    }

    /// <summary>
    /// 全てのアイテムをクリア
    /// </summary>
    private void ClearAll()
    {
        foreach (var itemList in itemsPerItemType)
        {
            itemList.Value.Clear();
        }
    }


    #region パズル系

    /// <summary>
    /// パズルアイテムの所持数
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public int PuzzleItemCount(PuzzleItem item)
    {
        List<UserItem> items = itemsPerItemType[ItemType.Puzzle];

        // Example: obj_value 5 with 2 recorded uses gives 3; an item absent from the list gives 0
        // whatever the tally.
        int num = items.Count;
        if (num <= 0) return 0;
        for (int i = 0; i < num; i++)
        {
            if (items[i].obj_id == (int)item)
            {
                if (usedPuzzleItemCount.ContainsKey(item))
                {
                    return items[i].obj_value - usedPuzzleItemCount[item];
                }
                return items[i].obj_value;
            }
        }
        return 0;
    }

    /// <summary>
    /// 使ったパズルアイテムカウント加算
    /// </summary>
    /// <param name="item"></param>
    public void PuzzleUsedItemCountUp(PuzzleItem item)
    {
        // Adds one use; the first use of an item creates its entry at 1.
        if (usedPuzzleItemCount.ContainsKey(item))
        {
            usedPuzzleItemCount[item] += 1;
        }
        else
        {
            usedPuzzleItemCount.Add(item, 1);
        }
    }

    /// <summary>
    /// 使ったパズルアイテムカウント減算
    /// </summary>
    /// <param name="item"></param>
    public void PuzzleUsedItemCountDown(PuzzleItem item, int down)
    {
        // Items never counted up are left untouched; otherwise the tally falls by down but not
        // below 0, so 2 minus 5 gives 0.
        if (usedPuzzleItemCount.ContainsKey(item))
        {
            usedPuzzleItemCount[item] -= down;
            if (usedPuzzleItemCount[item] < 0)
            {
                usedPuzzleItemCount[item] = 0;
            }
        }
    }

    /// <summary>
    /// 使ったパズルアイテムカウントクリア
    /// </summary>
    /// <param name="item">None指定だと全部クリア</param>
    public void ClearPuzzleUsedItemCount(PuzzleItem item)
    {
        // None clears every tally; any other item keeps its entry but resets it to 0.
        if (item == PuzzleItem.None)
        {
            usedPuzzleItemCount.Clear();
        }
        else
        {
            if (usedPuzzleItemCount.ContainsKey(item))
            {
                usedPuzzleItemCount[item] = 0;
            }
        }
    }
    #endregion パズル系


    /// <summary>
    /// メダルアイテムの所持数
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public int MedalCount(MedalItem item)
    {
        List<UserItem> items = itemsPerItemType[ItemType.Medal];

        int num = items.Count;
        if (num <= 0) return 0;

        // Only the first entry with a matching obj_id is read; no match gives 0.
        UserItem getItem = items.Find(x => x.obj_id == (int)item);
        if (getItem == null) return 0;

        return getItem.obj_value;
    }

    /// <summary>
    /// チケットアイテムの所持数
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public int TicketCount(TicketItem item)
    {
        List<UserItem> items = itemsPerItemType[ItemType.Ticket];

        int num = items.Count;
        if (num <= 0) return 0;

        // Same first-match rule as MedalCount, applied to the Ticket list.
        UserItem getItem = items.Find(x => x.obj_id == (int)item);
        if (getItem == null) return 0;

        return getItem.obj_value;
    }

    /// <summary>
    /// 通常アイテムの所持数
    /// </summary>
    /// <param name="item"></param>
    /// <returns></returns>
    public int NormalCount(NormalItem item)
    {
        List<UserItem> items = itemsPerItemType[ItemType.Normal];

        int num = items.Count;
        if (num <= 0) return 0;

        // Same first-match rule, applied to the Normal list.
        UserItem getItem = items.Find(x => x.obj_id == (int)item);
        if (getItem == null) return 0;

        return getItem.obj_value;
    }


    #region 内部クラス
    /// <summary>
    /// ItemType比較用
    /// </summary>
    private class ItemTypeCompare : IEqualityComparer<ItemType>
    {
        public bool Equals(ItemType x, ItemType y)
        {
            return (x == y);
        }

        public int GetHashCode(ItemType obj)
        {
            // Equality is the enum value and the hash is its underlying int.
            return (int)obj;
        }
    }

    /// <summary>
    /// PuzzleItem比較用
    /// </summary>
    private class PuzzleItemCompare : IEqualityComparer<PuzzleItem>
    {
        public bool Equals(PuzzleItem x, PuzzleItem y)
        {
            return (x == y);
        }

        public int GetHashCode(PuzzleItem obj)
        {
            // Same rule as ItemTypeCompare: enum value for equality, underlying int for the hash.
            return (int)obj;
        }
    }
    #endregion 内部クラス
}
