/*
 * Parses the map location list into CustomMapLocation records, stores them under map_location_list
 * and returns them. Each list entry is parsed on its own against the type found by name, and the
 * records keep response order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// マップロケーション一覧取得
//------------------------------
public class MapLocationListResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MapLocationListResponseParam() : base()
    {

    }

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

        Type target_type = AppUtils.StringToType("CustomMapLocation");
        List<CustomMapLocation> results = new List<CustomMapLocation>();
        foreach (IDictionary item in api_data)
        {
            // The foreach casts each element to IDictionary, so every element must be a dictionary
            // or the loop throws InvalidCastException.
            results.Add((CustomMapLocation)DataTableUtil.ParseFromObject(item, target_type));
        }
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.map_location_list, results);

        return results;
    }
}
