/*
 * Parses the user pin badge list into UserPinbatch records, stores them under pinbatch and returns
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ピンバッジ一覧取得
//------------------------------
public class PinbatchListResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PinbatchListResponseParam()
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
        // No null or count check runs, so whatever is found under the api value's name goes
        // straight to the parse.
        IList api_data = Utility.GetChildAsList(api_return, api.ToString());
        Type target_type = AppUtils.StringToType("UserPinbatch");
        Type generic_type = Utility.CreateGenericType(typeof(List<>), new Type[] { target_type });
        // The list type is built at runtime as List<UserPinbatch>, so one parse call converts
        // every element.
        List<UserPinbatch> results = (List<UserPinbatch>)DataTableUtil.ParseFromObject(api_data, generic_type);

        GamePlayData.GetInstance().UpdateApiData(ApiDataType.pinbatch, results);

        return results;
    }

}
