/*
 * Fills one row of the drop reward list from a DropRewardEndlessListItemData. An Info row shows
 * the reward node with the needed drop amount, the item icon and the item count. Any other row
 * hides that node and shows exactly one of the two titles. Every serialized reference is
 * null-checked, so a prefab that lacks one of them still gets the rest set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップ報酬モーダルに表示するアイテムデータ.
/// </summary>
public class DropRewardEndlessListItem : EndlessListItem
{
    // ドロップした人(各)のタイトル.
    [SerializeField]
    private Text m_TitleFriend;
    // ドロップした人(自身)のタイトル.
    [SerializeField]
    private Text m_TitleSelf;

    // ドロップアイコンオブジェクト.
    [SerializeField]
    private GameObject m_RewardNodeObject;
    // ドロップ必要量Viewer.
    [SerializeField]
    private NumberViewerBase m_DropNum;
    // アイテムアイコンViewer.
    [SerializeField]
    private ItemIconViewer m_IconViewer;
    // アイテム必要数.
    [SerializeField]
    private NumberViewerBase m_ItemNum;


    /// <summary>
    /// リストビューから呼ばれるデータ設定関数.
    /// </summary>
    /// <param name="data">与えられたデータ.</param>
    /// <param name="dataIndex">リストデータの中での番号(先頭は0).</param>
    public override void SetData(EndlessListItemData data, int dataIndex)
    {
        // Base handling of the data and index runs first, before this row's own fields are
        // touched.
        base.SetData(data, dataIndex);

        // This is a direct cast, so data of any other type throws InvalidCastException here rather
        // than being skipped.
        DropRewardEndlessListItemData dropRewardEndlessListItemData = (DropRewardEndlessListItemData)data;

        // Info rows hide both titles, so a reused row that last showed a heading does not keep it
        // visible.
        if(dropRewardEndlessListItemData.RewardItemType == DropRewardEndlessListItemData.ItemType.Info)
        {
            if(m_TitleFriend != null)
            {
                m_TitleFriend.enabled = false;
            }

            if(m_TitleSelf != null)
            {
                m_TitleSelf.enabled = false;
            }

            if(m_RewardNodeObject != null)
            {
                m_RewardNodeObject.SetActive(true);
            }

            // ドロップ報酬アイテム情報.
            EventRewardInfo rewardInfo = dropRewardEndlessListItemData.RewardInfo;

            // ドロップ必要量.
            if(m_DropNum != null)
            {
                m_DropNum.SetValue(rewardInfo.NeedNum);
            }

            // アイテムアイコン.
            if(m_IconViewer != null)
            {
                m_IconViewer.SetIcon(rewardInfo.PresentObject);
            }

            // アイテム必要数.
            if(m_ItemNum != null)
            {
                m_ItemNum.SetValue(rewardInfo.ItemNum);
            }
        }
        else
        {
            // Every non-Info type other than TitleSelf counts as the friend title. For example,
            // TitleSelf turns self on and friend off.
            bool is_self = (dropRewardEndlessListItemData.RewardItemType == DropRewardEndlessListItemData.ItemType.TitleSelf);

            if(m_TitleFriend != null)
            {
                m_TitleFriend.enabled = !is_self;
            }

            if(m_TitleSelf != null)
            {
                m_TitleSelf.enabled = is_self;
            }

            if(m_RewardNodeObject != null)
            {
                // Hiding the node keeps values left from an earlier Info row out of sight; they
                // are not cleared.
                m_RewardNodeObject.SetActive(false);
            }
        }
    }
}
