/*
 * Fills an endless list with reward rows for the player's own rewards and then friend rewards,
 * each group headed by a title row, and then moves the list view before laying out the items. Init
 * captures the view's starting local position. Each refill therefore measures its offset from that
 * same origin rather than from a position already shifted by an earlier call.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 無限リスト：ドロップ報酬設定.
/// </summary>
public class DropRewardEndlessList : EndlessList
{
    [SerializeField]
    private Image m_ScrollRectImage = null; // ドラッグ優先度なドラック配置用、ヌルでもok.
    private Vector3 m_DefaultViewPosition = Vector3.zero;   // 初期位置.

    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
        this.m_DefaultViewPosition = this.transform.localPosition;
    }

    /// <summary>
    /// <para>リストを初期化して、引数のデータを追加する.</para>
    /// </summary>
    public void ClearAndAddDatas(List<EventRewardInfo> selfList, List<EventRewardInfo> friendList)
    {
        // 引数どっちともヌルはありえない.
        if (selfList == null && friendList == null)
        {
            // When both lists are null the method returns before clearing, so the rows from the
            // previous call stay in place.
            return;
        }

        // リストクリアしてから初期化.
        this.ClearAllItem();

        int itemCount = 0;

        // 自分.
        if (selfList != null && selfList.Count > 0)
        {
            // タイトル.
            this.AddDataWithoutResetUI(new DropRewardEndlessListItemData(
                DropRewardEndlessListItemData.ItemType.TitleSelf, default(EventRewardInfo)));
            // アイテム.
            foreach (var info in selfList)
            {
                DropRewardEndlessListItemData data = new DropRewardEndlessListItemData(
                    DropRewardEndlessListItemData.ItemType.Info, info);
                // Rows are appended without refreshing the item UI. The single
                // ResetAllItemPosAndData call at the end lays out every row once.
                this.AddDataWithoutResetUI(data);
            }
            itemCount += selfList.Count;
        }

        // フレンド.
        if (friendList != null && friendList.Count > 0)
        {
            // タイトル.
            this.AddDataWithoutResetUI(new DropRewardEndlessListItemData(
                DropRewardEndlessListItemData.ItemType.TitleFriend, default(EventRewardInfo)));
            // アイテム.
            foreach (var info in friendList)
            {
                DropRewardEndlessListItemData data = new DropRewardEndlessListItemData(
                    DropRewardEndlessListItemData.ItemType.Info, info);
                this.AddDataWithoutResetUI(data);
            }
            itemCount += friendList.Count;
        }

        if (this.datas != null)
        {
            Vector3 viewPos = this.m_DefaultViewPosition;
            int dataCount = this.datas.Count;

            if (dataCount < this.onePageCount)
            {
                int except = this.onePageCount - dataCount;
                // When there are fewer rows than fit on one page, the view is lowered by half the
                // empty space. For example, with onePageCount 5, three rows and itemHeight 100,
                // except is 2 and y drops by 100.
                float posY = viewPos.y - (this.itemHeight * except * 0.5f);
                viewPos.y = posY;
            }

            // ドラッグ優先度の配置場所を変更.
            if (this.m_ScrollRectImage != null)
            {
                // The image takes raycasts only when the rows overflow one page, such as six rows
                // on a five-row page. With a page or less it stops catching drags.
                this.m_ScrollRectImage.raycastTarget = (dataCount > this.onePageCount);
            }

            this.transform.localPosition = viewPos;
        }

        // Viewの位置を変更した後に配置しないと最終UIの位置が変になる
        this.ResetAllItemPosAndData();
    }
}
