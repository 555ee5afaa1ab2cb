/*
 * Parses the puzzle continue response into a ContinueInfo, passes it to PuzzlePlayLogInfo through
 * SetContinueInfo, and returns it; nothing goes to GamePlayData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// パズルコンティニュー
//------------------------------
public class PuzzleContinueResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public PuzzleContinueResponseParam() 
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
        // The payload is a single dictionary under the api value's name, and no null check runs
        // before it is parsed.
        IDictionary api_data = Utility.GetChildAsDict(api_return, api.ToString());
        Type target_type = AppUtils.StringToType("ContinueInfo");
        ContinueInfo results = (ContinueInfo)DataTableUtil.ParseFromObject(api_data, target_type);
        // The play log is updated before the caller receives the result.
        SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetContinueInfo(results);
        return results;
    }
}
