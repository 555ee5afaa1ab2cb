/*
 * One row of the drop reward list. Its kind marks a self title, a friend title or a reward entry,
 * and title rows carry a default reward info.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ドロップ報酬設定無限リスト：アイテムデータ.
/// </summary>
public class DropRewardEndlessListItemData : EndlessListItemData
{
    public enum ItemType
    {
        TitleSelf = 0,
        TitleFriend = 1,
        Info = 2,
    }

    public ItemType RewardItemType;

    /// <summary>
    /// 報酬情報.
    /// </summary>
    public EventRewardInfo RewardInfo;

    public DropRewardEndlessListItemData(ItemType _type, EventRewardInfo _info)
    {
        this.RewardItemType = _type;
        this.RewardInfo = _info;
    }
}
