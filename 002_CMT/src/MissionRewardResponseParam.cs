/*
 * Parses the mission reward response into a list of MissionReward, stores it under mission_reward
 * and returns it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ミッション報酬を受け取る
//------------------------------
public class MissionRewardResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public MissionRewardResponseParam() 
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
        // Only a missing list returns null; an empty list still goes to the parse and is stored.
        if (api_data == null)
        {
            return null;
        }
        Type target_type = AppUtils.StringToType("MissionReward");
        Type generic_type = Utility.CreateGenericType(typeof(List<>), new Type[] { target_type });
        // The whole list is converted in one call against List<MissionReward>, which is built at
        // runtime from the MissionReward type found by name.
        List<MissionReward> results = (List<MissionReward>)DataTableUtil.ParseFromObject(api_data, generic_type);

        // Stored under mission_reward; MissionStatusCount has a key of its own.
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.mission_reward, results);

        return results;
    }
}
