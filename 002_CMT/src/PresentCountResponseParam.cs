/*
 * Reads the pending present count, shows it on the present badge and stores it under
 * present_count. A missing or null value counts as zero, and the badge is updated in that case
 * too.
 */
using AppDefine;
using Data;
using System.Collections.Generic;

//------------------------------
// プレゼントがあるかどうかの判定
//------------------------------
public class PresentCountResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PresentCountResponseParam()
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
        // The parsed data is cast to Dictionary<string, object>, so it must be exactly that type,
        // not just any IDictionary.
        Dictionary<string, object> data = (Dictionary<string, object>)m_Data;
        Dictionary<string, object> api_return = (Dictionary<string, object>)Utility.GetChildAsDict(data, "api_return");
        if (api_return == null)
        {
            return null;
        }
        int result = 0;
        string apiName = api.ToString();
        if (api_return.ContainsKey(apiName) &&
           api_return[apiName] != null)
        {
            // A boxed long must be unboxed as long before it is narrowed to int; casting it
            // straight to int would throw.
            result = (int)(long)api_return[apiName];
        }

        NoticeNumBadgeInfo.GetInstance().UpdateNum(NoticeNumBadgeInfo.NoticeKind.Present, result);
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.present_count, result);

        return result;
    }


}
