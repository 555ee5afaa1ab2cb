using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// 週替わりスケジュール
//------------------------------
public class PuzzleScheduleWeeklyResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PuzzleScheduleWeeklyResponseParam() : base()
    {}

    /// <summary>
    /// JSONアンパック
    /// </summary>
    /// <param name="api"></param>
    /// <param name="json"></param>
    /// <returns></returns>
    public override object Unpack(AppDefine.ApiDefine api, string json)
    {
        if (base.Unpack(api, json) == null)
        {
            return null;
        }
        if (IsDict() == false)
        {
            return null;
        }
        IDictionary data = (IDictionary)m_Data;
        IDictionary api_return = Utility.GetChildAsDict(data, "api_return");
        IDictionary api_data = Utility.GetChildAsDict(api_return, api.ToString());
        Type target_type = AppUtils.StringToType("PuzzleScheduleWeekly");
        PuzzleScheduleWeekly results = (PuzzleScheduleWeekly)DataTableUtil.ParseFromObject(api_data, target_type);
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.puzzle_schedule_weekly, results);

        return results;
    }
}
