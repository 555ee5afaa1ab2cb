/*
 * Parses the payment age limit and stores it under payment_age_limit before returning it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// 課金可能年齢情報取得
//------------------------------
public class PaymentAgeLimitResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PaymentAgeLimitResponseParam() 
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
        Type target_type = AppUtils.StringToType("PaymentAgeLimit");
        // The whole api_return dictionary is parsed as one PaymentAgeLimit. No child keyed by the
        // api value's name is read, and no null check runs first.
        PaymentAgeLimit results = (PaymentAgeLimit)DataTableUtil.ParseFromObject(api_return, target_type);

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.payment_age_limit, results);

        return results;
    }
}
