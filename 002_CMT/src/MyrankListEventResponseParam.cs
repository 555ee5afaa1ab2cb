/*
 * Parses the player's own event ranking entries into EventRankingListInfo records and returns
 * them. The records are assigned to my_ranks on EventRankingData rather than stored in
 * GamePlayData.
 */
using AppDefine;
using Data;
using System;
using System.Collections;
using System.Collections.Generic;

//------------------------------
// 自分のランキング情報を取得
//------------------------------
public class MyrankListEventResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MyrankListEventResponseParam()
        : base()
    { }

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
        // A missing or empty list returns null and leaves my_ranks unchanged.
        if (api_data == null || api_data.Count <= 0)
        {
            return null;
        }
        
        List<EventRankingListInfo> results = new List<EventRankingListInfo>();
        Type target_type = AppUtils.StringToType("EventRankingListInfo");
        // The foreach casts each element to IDictionary, and each one is parsed on its own in
        // response order.
        foreach (IDictionary item in api_data)
        {
            results.Add((EventRankingListInfo)DataTableUtil.ParseFromObject(item, target_type));
        }
        // The new list replaces the field outright; earlier entries are not merged.
        EventRankingData.GetInstance().my_ranks = results;

        return results;
    }
}
