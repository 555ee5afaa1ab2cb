/*
 * Parses the gem shop list into ShopGemData records, stores them under gem_shop_data and returns
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ジェムショップ情報取得
//------------------------------
public class PaymentListGemResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PaymentListGemResponseParam() 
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
        // No null or count check follows, so whatever GetChildAsList returns goes straight to the
        // parse, and the result goes straight to the store.
        IList api_data = Utility.GetChildAsList(api_return, api.ToString());
        Type target_type = AppUtils.StringToType("ShopGemData");
        Type generic_type = Utility.CreateGenericType(typeof(List<>), new Type[] { target_type });
        // One call converts the whole list against List<ShopGemData>, which is built at runtime
        // from the type found by name.
        List<ShopGemData> results = (List<ShopGemData>)DataTableUtil.ParseFromObject(api_data, generic_type);

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.gem_shop_data, results);

        return results;
    }
}
