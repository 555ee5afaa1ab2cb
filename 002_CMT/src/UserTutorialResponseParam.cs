/*
 * Unpacks the tutorial progress response. The dictionary under api_return and the API name is
 * parsed into a UserTutorial, stored in GamePlayData under tutorial_step and returned.
 */
using System.Collections.Generic;

public class UserTutorialResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public UserTutorialResponseParam()
	{
	}

	/// <summary>
	/// レスポンスデータを解析し、クラスに格納します。
	/// </summary>
	/// <param name="api">APIとのやり取りを識別するためのID</param>
	/// <param name="json">送信対象オブジェクト</param>
	/// <returns>解析後のデータを格納したオブジェクト</returns>
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		// 親クラスでのデータ解析に失敗している場合は何もしない
		if (base.Unpack(api, json) == null) return null;
		if (!this.IsDict()) return null;

        Dictionary<string, object> dict = (Dictionary<string, object>)this.m_Data;

		System.Collections.IDictionary api_return = Data.Utility.GetChildAsDict(dict, "api_return");
		System.Collections.IDictionary configPackageInfo = Data.Utility.GetChildAsDict(api_return, api.ToString());
		System.Type childType = AppUtils.StringToType("UserTutorial");
		
		// The parsed UserTutorial is stored under the tutorial_step key, so readers must look it
		// up by that key.
		var data = (UserTutorial)DataTableUtil.ParseFromObject(configPackageInfo, childType);

		// ユーザーデータ更新
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.tutorial_step, data);

		return data;
	}
}
