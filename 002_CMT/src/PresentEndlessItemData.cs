/*
 * Holds one present-list row: the PresentInfo, a date taken from from_date for the unacquired list
 * or from update_date otherwise, and RestDay, the days left until to_date.
 */
using System;
using UnityEngine;

public class PresentEndlessItemData : EndlessListItemData
{

    public PresentInfo PresentInfo;
    public DateTime GetDate;
    public int RestDay = 1;
    public bool IsShowUnAcquiredList;
    public bool m_IsOver100;

    public PresentEndlessItemData(PresentInfo _presentInfo, bool isUnAcquiredList, bool isOver100 = false)
    {
        PresentInfo = _presentInfo;

        IsShowUnAcquiredList = isUnAcquiredList;

        m_IsOver100 = isOver100;

        if (IsShowUnAcquiredList)
        {
            GetDate = DateUtils.GetDateTimeFromString(PresentInfo.from_date);
        }
        else
        {
            GetDate = DateUtils.GetDateTimeFromString(PresentInfo.update_date);
        }

        var limitDate = DateUtils.GetDateTimeFromString(PresentInfo.to_date);
        var nowDate = DateUtils.GetCurrentTime();

        if (DateUtils.IsPastTime(limitDate, nowDate))
        {
            RestDay = 0;
            return;
        }

        System.TimeSpan ts = limitDate - nowDate;
        // A partial day counts as a full one: 2 days 5 hours left gives ts.Days 2 and RestDay 3,
        // and a limit already past gives 0.
        RestDay = ts.Days + 1;
    }
}
