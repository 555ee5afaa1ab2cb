/*
 * Parses the support member choices into FriendInfo records, stores them under
 * puzzle_supoprt_member and returns them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// パズルサポート選択
//------------------------------
public class PuzzleSupportListResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PuzzleSupportListResponseParam() 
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
        // A missing or empty list returns null, and nothing is stored.
        if (api_data == null || api_data.Count <= 0)
        {
            return null;
        }

        Type target_type = AppUtils.StringToType("FriendInfo");
        List<FriendInfo> results = new List<FriendInfo>();
        int cnt = 0;
        foreach (IDictionary item in api_data)
        {
            // The foreach casts each element to IDictionary, and each one is parsed separately in
            // response order.
            results.Add((FriendInfo)DataTableUtil.ParseFromObject(item, target_type));
            cnt++;
        }
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.puzzle_supoprt_member, results);

        return results;
    }
}
