/*
 * Turns a gasha draw response into an array of GashaDo records. After the base parse and
 * dictionary check, it walks from api_return to the child named by the api value's string form,
 * then to that child's result list. It parses each entry, hands the array to GamePlayData under
 * gasha_do, and returns it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ガシャ確定抽選
//------------------------------
public class GashaDoResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public GashaDoResponseParam() 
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
        IDictionary api_data = Utility.GetChildAsDict(api_return, api.ToString());
        IList result_list = Utility.GetChildAsList(api_data, "result");
        // A missing or empty result list returns null, and nothing is stored.
        if (result_list == null || result_list.Count <= 0)
        {
            return null;
        }

        Type target_type = AppUtils.StringToType("GashaDo");
        // The array is sized from the list count, so each entry fills one slot in response order.
        GashaDo[] results = new GashaDo[result_list.Count];
        int cnt = 0;
        foreach (IDictionary item in result_list)
        {
            results[cnt] = (GashaDo)DataTableUtil.ParseFromObject(item, target_type);
            cnt++;
        }

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.gasha_do, results);

        return results;
    }
}
