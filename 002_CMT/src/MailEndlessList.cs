/*
 * Endless list for the present box and for friend entries. RefreshList turns PresentInfo data into
 * item data, picking the type by whether unreceived or received presents are shown, and passes it
 * to one of two refresh methods. Each refresh clears the list, adds every entry without resetting
 * the UI, and then resets all item positions and data once. RemoveItem and CreateOver100List
 * change the current list in place without clearing it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// お知らせ・プレゼントリスト
/// </summary>
public class MailEndlessList : EndlessMultiItemsList
{
    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
    }

    /// <summary>
    /// リスト更新
    /// </summary>
    /// <param name="isShowUnAcquiredList">trueだと未取得のリスト、falseだと受け取ったリスト</param>
    public void RefreshList(List<PresentInfo> newDatas, bool isShowUnAcquiredList, bool isSortByNew)
    {
        // A null list returns before anything is cleared, so the items already shown stay.
        if (newDatas == null)
        {
            return;
        }

        if (isShowUnAcquiredList)
        {
            // Both paths take their item data from CreateListItemData. Only the unreceived path
            // goes on to show the GET buttons.
            RefreshUnAcquiredList(CreateListItemData(newDatas, isShowUnAcquiredList), isShowUnAcquiredList, isSortByNew);
        }
        else
        {
            RefreshAcquiredList(CreateListItemData(newDatas, isShowUnAcquiredList), isShowUnAcquiredList, isSortByNew);
        }
    }
    
    public void CreateOver100List(bool isShowUnAcquiredList)
    {
        // Appends one extra entry built from an empty PresentInfo with the third constructor flag
        // true; the existing entries are kept.
        PresentInfo info = new PresentInfo();

        PresentEndlessItemData data_ = new PresentEndlessItemData(info, isShowUnAcquiredList, true);

        AddDataWithoutResetUI(data_);

        // Positions and data are reset after the append so the new entry is laid out with the
        // others.
        ResetAllItemPosAndData();
    }

    /// <summary>
    /// リスト更新
    /// </summary>
    public void RefreshUnAcquiredList(List<EndlessListItemData> newDatas, bool isShowUnAcquiredList, bool isSortByNew)
    {
        // Clears before the null check, so passing null leaves the list empty, unlike RefreshList.
        ClearAllItem();

        if (newDatas == null)
        {
            return;
        }

        for (int i = 0; i < newDatas.Count; i++)
        {
            AddDataWithoutResetUI(newDatas[i]);
        }

        // The layout is reset once, after every entry has been added.
        ResetAllItemPosAndData();

        // Runs after the reset, so it acts on the items just set up; each item must be a
        // PresentEndlessItem or the cast inside throws.
        ShowGetButton(isShowUnAcquiredList);
    }

    /// <summary>
    /// リスト更新
    /// </summary>
    public void RefreshAcquiredList(List<EndlessListItemData> newDatas, bool isShowUnAcquiredList, bool isSortByNew)
    {
        ClearAllItem();

        if (newDatas == null)
        {
            return;
        }

        for (int i = 0; i < newDatas.Count; i++)
        {
            AddDataWithoutResetUI(newDatas[i]);
        }

        ResetAllItemPosAndData();
    }

    public void ClearAndAddDatas(List<FriendInfoSer> friendInfos)
    {
        // Null returns before clearing, so the current entries stay; an empty list clears them.
        if (friendInfos == null)
            return;

        ClearAllItem();

        foreach (var member in friendInfos)
        {
            FriendEndlessListItemData item = new FriendEndlessListItemData
                                                        {
                                                             FriendInfo = member,
                                                        };
            AddDataWithoutResetUI(item);
        }

        ResetAllItemPosAndData();
    }

    public void SortNowList()
    {
    }

    public void RemoveItem( PresentEndlessItemData itemData )
    {
        int index = -1;
        // Linear search by PresentInfo.id, stopping at the first match. Every entry in Datas must
        // be a PresentEndlessItemData; for any other type the as cast gives null and the id access
        // throws.
        for (int i = 0; i < Datas.Count; i++)
        {
            if (itemData.PresentInfo.id == (Datas[i] as PresentEndlessItemData).PresentInfo.id)
            {
                index = i;
                break;
            }
        }

        // With no match, index stays -1 and nothing is removed.
        if (index >= 0)
        {
            RemoveData(index);
        }
    }

    private static List<EndlessListItemData> CreateListItemData(List<PresentInfo> datas, bool isShowUnAcquiredList)
    {
        if (datas == null)
        {
            return null;
        }

        List<EndlessListItemData> list = new List<EndlessListItemData>();
        for (int i = 0; i < datas.Count; i++)
        {
            // Unreceived presents become PresentEndlessItemData with the third flag false, which
            // is how CreateOver100List's entry differs; received ones become
            // PresentReceivedEndlessItemData.
            if (isShowUnAcquiredList)
            {
                list.Add(new PresentEndlessItemData(datas[i], isShowUnAcquiredList, false));
            }
            else
            {
                list.Add(new PresentReceivedEndlessItemData(datas[i]));
            }
        }

        return list;
    }

    private void ShowGetButton(bool isShow)
    {
        // Applies the same visibility to every item.
        foreach (var item in Items)
        {
            ((PresentEndlessItem)item).ShowGetButton(isShow);
        }
    }
}
