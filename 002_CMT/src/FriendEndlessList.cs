/*
 * Fills a scrolling friend list. ClearAndAddDatas wraps each FriendInfoSer in a
 * FriendEndlessListItemData, queues it, and then lays out the whole list once. CreateItem builds
 * each row view from the prefab, wires the list's click and long-tap handlers, and stacks the row
 * under the previous ones. GetLocalTestDatas produces random FriendInfoSer entries filtered to one
 * status, so the list can be filled without server data.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendEndlessList : EndlessList
{
    public FriendEndlessList()
    {

    }

    override public void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
    }

    public void ClearAndAddDatas(List<FriendInfoSer> friendInfos)
    {
        // A null list returns before clearing, so the rows already shown stay as they are; an
        // empty list clears them and shows nothing.
        if (friendInfos == null)
        {
            return;
        }

        ClearAllItem();

        foreach (FriendInfoSer _friendInfo in friendInfos)
        {
            FriendEndlessListItemData data = new FriendEndlessListItemData();
            data.FriendInfo = _friendInfo;
            // Adding without a UI reset and calling ResetAllItemPosAndData once after the loop
            // lays out all rows in one pass instead of once per entry.
            AddDataWithoutResetUI(data);
        }
        ResetAllItemPosAndData();

    }

    /// <summary>
    /// アイテムの生成
    /// </summary>
    protected override EndlessListItem CreateItem(EndlessListItemData data)
    {
        // アイテムの生成、追加
        TouchScrollEndlessListItem item = null;

        // プレハブからの生成
        item = Instantiate(itemPrefab).GetComponent<TouchScrollEndlessListItem>();
        item.Init();

        item.SetTouchScrollRect(this);
        if (OnItemCreate != null)
            OnItemCreate(item);

        // 親の設定
        item.SetData(data, datas.Count - 1);
        item.transform.SetParent(itemPrefab.transform.parent);
        item.transform.localPosition = itemPrefab.transform.localPosition;
        item.transform.localScale = Vector3.one;
        item.gameObject.SetActive(true);

        item.OnClick += onClick;
        item.OnLongTap += onLongTap;

        RectTransform rect = item.GetComponent<RectTransform>();
        Vector2 localPosition = rect.anchoredPosition;

        // Rows stack downward by their position in items, which is read before the Add below: with
        // an itemHeight of 100 the first row sits at y 0 and the third at y -200.
        localPosition.y = -items.Count * itemHeight;

        rect.anchoredPosition = localPosition;

        items.Add(item);
        return item;
    }



    /// <summary>
    /// ローカルのテスト用の　フレンドデータの取得
    /// </summary>
    /// <returns></returns>
    public List<FriendInfoSer> GetLocalTestDatas(AppDefine.FriendStatus status)
    {
        List<FriendInfoSer> friendInfos = new List<FriendInfoSer>();

        for (int i = 0; i < 80; i++)
        {
            FriendInfoSer _friend = new FriendInfoSer();
            _friend.user_id = Random.Range(111, 999);
            _friend.crypted_user_id = Random.Range(11121423, 3223999).ToString();
            _friend.name = "フレンド XX" + Random.Range(11, 99);
            _friend.is_heart = Helper.Random<int>(0,1);

            _friend.m_TwitterId = Random.Range(0, 10) < 5 ? "sdsdsd" : string.Empty;
            _friend.m_FacebookId = Random.Range(0, 10) < 5 ? "sdsdsd" : string.Empty;
            _friend.chara_id_1 = Helper.Random<int>(1, 2, 3);
            _friend.chara_id_1_skill_level = Helper.Random<int>(1, 2, 3);
            friendInfos.Add(_friend);
        }

        List<FriendInfoSer> friendInfos2 = new List<FriendInfoSer>();
        for (int i = 0; i < friendInfos.Count; i++)
        {
            // Each of the 80 entries is kept only when a random status from 0 to 3 equals the
            // requested one, since Unity's int Range excludes its upper bound. The result
            // therefore holds a random subset and may be empty.
            AppDefine.FriendStatus fs = (AppDefine.FriendStatus)Random.Range(0, 4);
            if (fs == status)
            {
                FriendInfoSer info = friendInfos[i];
                info.Status = status;
                friendInfos2.Add(info);
            }
        }

        return friendInfos2;
    }
}
