/*
 * Fills an endless list with ranking rows. ClearAndAddDatas empties the list first and leaves it
 * empty on null input. It wraps each RankingInfo with the viewer's own rank and adds the rows
 * without UI refresh. It then repositions and refreshes all items once.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventRankingEndlessList : EndlessList
{
    #region implements EndlessList

    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
    }

    #endregion

    public void ClearAndAddDatas(List<RankingInfo> rewardInfos, int myRank)
    {
        ClearAllItem();

        if (rewardInfos == null)
        {
            return;
        }

        foreach (var reward in rewardInfos)
        {
            var data = new EventRankingEndlessListItemData()
            {
                RewardInfo = reward,
                MyRank = myRank
            };

            AddDataWithoutResetUI(data);
        }

        ResetAllItemPosAndData();
    }
}


public class EventRankingEndlessListItemData : EndlessListItemData
{
    public RankingInfo RewardInfo;
    public int MyRank;
}
