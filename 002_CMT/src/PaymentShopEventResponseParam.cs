/*
 * Parses event shop entries into EventShopInfo records and hands them to EventInfoManager through
 * UpdateEvetnShopList, not to GamePlayData.
 */
using AppDefine;
using Data;
using System;
using System.Collections;
using System.Collections.Generic;


//イベントショップ情報取得
public class PaymentShopEventResponseParam : ResponseUnpack
{
    /// <summary>
    //レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PaymentShopEventResponseParam()
        : base()
    { }

    /// <summary>
    /// Runs the same base parse and dictionary checks as the other responses, then reads the list
    /// under the api value's name inside api_return.
    /// </summary>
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
        // A missing or empty list still calls UpdateEvetnShopList, passing null, and then returns
        // null.
        if (api_data == null || api_data.Count <= 0)
        {
            SingletonBase<EventInfoManager>.GetInstance().UpdateEvetnShopList(null);
            return null;
        }

        Type target_type = AppUtils.StringToType("EventShopInfo");
        List<EventShopInfo> results = new List<EventShopInfo>();

        int count = 0;
        foreach (IDictionary item in api_data)
        {
            results.Add((EventShopInfo)DataTableUtil.ParseFromObject(item, target_type));
            ++count;
        }
        SingletonBase<EventInfoManager>.GetInstance().UpdateEvetnShopList(results);

        return results;
    }
}
