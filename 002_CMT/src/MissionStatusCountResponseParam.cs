/*
 * Parses the mission status counts, pushes them to the UI and stores them. The clear count drives
 * the all-missions badge in NoticeNumBadgeInfo, and the new count goes to the mission button's new
 * icon. The parsed object is then stored under mission_status_count and returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ミッション情報を取得
//------------------------------
public class MissionStatusCountResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MissionStatusCountResponseParam() 
        : base()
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
        // This payload is a single dictionary parsed into one object, not a list.
        IDictionary api_data = Utility.GetChildAsDict(api_return, api.ToString());
        if (api_data == null)
        {
            return null;
        }
        Type target_type = AppUtils.StringToType("MissionStatusCount");
        MissionStatusCount info = (MissionStatusCount)DataTableUtil.ParseFromObject(api_data, target_type);

        // Both UI updates run before the store write and use the freshly parsed counts.
        NoticeNumBadgeInfo.GetInstance().UpdateNum(NoticeNumBadgeInfo.NoticeKind.RecieveMission_All, info.clear_count);
        MissionButton.Instance.ShowNewIcon(info.new_count);

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.mission_status_count, info);

        return info;
    }
}
