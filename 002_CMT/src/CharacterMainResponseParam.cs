/*
 * Unpacks the main-card setting response. The dictionary under the API's name in api_return is
 * converted to CharacterMain, stored in GamePlayData as main_card and returned.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// メインカード設定API　レスポンス検証
/// </summary>
public class CharacterMainResponseParam : ResponseUnpack
{
	/// <summary>
	/// レスポンスの展開
	/// </summary>
	/// <param name="api"></param>
	/// <param name="json"></param>
	public override object Unpack(AppDefine.ApiDefine api,string json)
	{
		object data = base.Unpack(api,json);

		if(data == null)
		{
			return null;
		}

		if(IsDict())
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			System.Collections.IDictionary apiReturn = Data.Utility.GetChildAsDict(dict,"api_return");
			System.Collections.IDictionary apiData = Data.Utility.GetChildAsDict(apiReturn,api.ToString());

			// カード情報
			// classを読み込む
			Type type = AppUtils.StringToType("CharacterMain");
			// The target type is resolved from its name through StringToType before parsing.
			CharacterMain param = (CharacterMain)DataTableUtil.ParseFromObject(apiData,type);
			
			// APIデータ更新
			SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.main_card,param);
			
			return param;
		}
		
		// Reached only when the parsed data is not a dictionary.
		return null;
	}
}
