/*
 * Reads the received present count, stores it under present_received_count and returns it as an
 * int. Unlike the pending count, it does not touch any badge.
 */
using AppDefine;
using Data;
using System.Collections.Generic;

//------------------------------
// プレゼント受け取り件数を取得
//------------------------------
public class PresentReceivedCountResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PresentReceivedCountResponseParam()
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
        Dictionary<string, object> data = (Dictionary<string, object>)m_Data;
        Dictionary<string, object> api_return = (Dictionary<string, object>)Utility.GetChildAsDict(data, "api_return");
        if (api_return == null)
        {
            return null;
        }
        // The result defaults to zero, so a missing or null value still stores and returns 0.
        int result = 0;
        string apiName = api.ToString();
        if (api_return.ContainsKey(apiName) &&
           api_return[apiName] != null)
        {
            // The stored value must be a boxed long; it is unboxed as long and then narrowed to
            // int.
            result = (int)(long)api_return[apiName];
        }
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.present_received_count, result);

        return result;
    }


}
