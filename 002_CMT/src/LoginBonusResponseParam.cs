/*
 * Parses the login bonus response into a list of LoginBonusInfo, stores it under login_bonus and
 * returns it. The list is read from the child of api_return named by the api value's string form.
 * It is converted in one call as a List of the type looked up by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AppDefine;
using Data;

//------------------------------
// ログインボーナス情報を取得
//------------------------------
public class LoginBonusResponseParam : ResponseUnpack
{
    /// <summary>
    /// レスポンスパック時の型
    /// </summary>
    /// <returns></returns>
    public LoginBonusResponseParam() 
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
        Type target_type = AppUtils.StringToType("LoginBonusInfo");
        Type generic_type = Utility.CreateGenericType(typeof(List<>), new Type[] { target_type });
        // No null or count check runs, so the parse result is stored and returned as it is.
        List<LoginBonusInfo> results = (List<LoginBonusInfo>)DataTableUtil.ParseFromObject(api_data, generic_type);
        GamePlayData.GetInstance().UpdateApiData(ApiDataType.login_bonus, results);

        return results;
    }
}
