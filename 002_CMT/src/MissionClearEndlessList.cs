/*
 * Endless list of cleared missions, each wrapped in a MissionClearEndlessItemData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MissionClearEndlessList : EndlessList
{
    public override void Init(EndlessListItem.OnClickDel onClick)
    {
        base.Init(onClick);
    }

    public void ClearAndAddDatas(List<MissionNoticeClear> list)
    {
        // Null returns before clearing, so the current items stay; an empty list clears them.
        if (list == null)
            return;

        ClearAllItem();

        foreach (var member in list)
        {
            MissionClearEndlessItemData item = new MissionClearEndlessItemData
            {
                m_MissionReward = member,
            };
            AddDataWithoutResetUI(item);
        }

        // The layout is reset once, after all entries have been added.
        ResetAllItemPosAndData();
    }
}
