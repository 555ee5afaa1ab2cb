/*
 * Fills an endless list with event rewards, keeping only those whose IsRewardListView is true.
 * ClearAndAddDatas empties the list first and leaves it empty on null input. It adds the kept
 * rewards without UI refresh, then repositions and refreshes all items once.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EventRewardEndlessList : EndlessList
{
    #region implements EndlessList

    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
    }

    #endregion

    public bool IsLocalTest = false;

public void ClearAndAddDatas(List<EventRewardInfo> rewardInfos)
    {
        ClearAllItem();

        if (rewardInfos == null)
        {
            return;
        }

        foreach (var reward in rewardInfos)
        {
            // 報酬一覧に表示しないものは省く
            if (!reward.IsRewardListView)
            {
                continue;
            }

            var data = new EventRewardEndlessListItemData()
            {
                RewardInfo = reward,
            };

            AddDataWithoutResetUI(data);
        }

        ResetAllItemPosAndData();
    }
}


public class EventRewardEndlessListItemData : EndlessListItemData
{
    /// <summary>
    /// Not set by ClearAndAddDatas, so items built there keep the default None.
    /// </summary>
    public RewardIconGraphics.Type RewardIconType;

    public EventRewardInfo RewardInfo;
}
