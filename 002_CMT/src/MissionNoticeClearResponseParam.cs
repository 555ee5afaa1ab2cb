/*
 * Parses the notice mission clear list into MissionNoticeClear records and stores them under
 * mission_notice_clear. When the list is missing or empty, it passes null to UpdateApiData for
 * that same key and returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// お知らせミッションクリア情報を取得
//------------------------------
public class MissionNoticeClearResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MissionNoticeClearResponseParam() 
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
        IList api_data = Utility.GetChildAsList(api_return, api.ToString());
        // A missing list and an empty list both take this path, so an empty list is never stored.
        if (api_data == null || api_data.Count <= 0)
        {
            GamePlayData.GetInstance().UpdateApiData(ApiDataType.mission_notice_clear, null);
            return null;
        }
        
        Type target_type = AppUtils.StringToType("MissionNoticeClear");
        List<MissionNoticeClear> results = new List<MissionNoticeClear>();
        int cnt = 0;
        // An indexed loop hands each element to the parse as a plain object, in response order.
        for (int i = 0; i < api_data.Count; i++)
        {
            results.Add((MissionNoticeClear)DataTableUtil.ParseFromObject(api_data[i], target_type));
            ++cnt;
        }

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.mission_notice_clear, results);

        return results;
    }
}
