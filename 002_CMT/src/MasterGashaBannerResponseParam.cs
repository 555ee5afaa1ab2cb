/*
 * Parses master gasha banner data into GashaBannerData records, stores the list under
 * master_gasha_banner and returns it.
 */
using AppDefine;
using System.Collections.Generic;
using System;
using Data;
using System.Collections;

//------------------------------
// マスタガシャバナーデータ取得
//------------------------------
public class MasterGashaBannerResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MasterGashaBannerResponseParam()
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
        // Here the list is read from the top level of the parsed data, not from inside api_return
        // as in the other responses.
        IList api_data = Utility.GetChildAsList(data, api.ToString());
        // Only a missing list returns null; an empty list still produces an empty result, which is
        // stored and returned.
        if (api_data == null)
        {
            return null;
        }

        List<GashaBannerData> list = new List<GashaBannerData>();
        Type target_type = AppUtils.StringToType("GashaBannerData");
        // Items are taken as plain objects, so each element reaches the parse without a dictionary
        // cast.
        foreach (var item in api_data)
        {
            GashaBannerData info = (GashaBannerData)DataTableUtil.ParseFromObject(item, target_type);
            list.Add(info);
        }

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.master_gasha_banner, list);

        return list;
    }
}
