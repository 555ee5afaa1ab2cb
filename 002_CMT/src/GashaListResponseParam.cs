/*
 * Parses the gasha list response into GashaList records sorted by id, stores them under gasha_list
 * and returns them. The list sits directly under the api value's string form inside api_return,
 * while the draw response nests a result list one level deeper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;
using System.Linq;

//------------------------------
// ガシャ一覧取得
//------------------------------
public class GashaListResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public GashaListResponseParam() 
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
        // A missing or empty list returns null without touching the store.
        if (api_data == null || api_data.Count <= 0)
        {
            return null;
        }
        
        Type target_type = AppUtils.StringToType("GashaList");
        List<GashaList> results = new List<GashaList>();
        foreach (IDictionary item in api_data)
        {
            results.Add((GashaList)DataTableUtil.ParseFromObject(item, target_type));
        }
        // LINQ OrderBy sorts ascending by id and is stable, so ids 3, 1, 2 become 1, 2, 3, and
        // equal ids keep their response order.
        results = results.OrderBy(t => t.id).ToList();

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.gasha_list, results);

        return results;
    }
}
