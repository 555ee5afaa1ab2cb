/*
 * Unpacks the owned-card list response. Each dictionary row under the API's name in api_return is
 * converted to a UserCardData. The resulting array is handed to the static
 * UserCardData.SetUserCardData and then returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 所持カード情報情報取得API　レスポンス検証
/// </summary>
public class CharacterListResponseParam : ResponseUnpack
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
			IList apiData = Data.Utility.GetChildAsList(apiReturn,api.ToString());

			// カード情報
			if (apiData != null && apiData.Count > 0)
			{
				Type cardType = AppUtils.StringToType("UserCardData");
				// The array is sized from Count, so index stays in range. Every row must be an
				// IDictionary, or the foreach cast throws.
				UserCardData[] userCards = new UserCardData[apiData.Count];
				
				int index = 0;
				foreach (IDictionary row in apiData)
				{
					userCards[index] = (UserCardData)DataTableUtil.ParseFromObject(row,cardType);
					index++;
				}
				
				// 静的変数にデータ設定
				UserCardData.SetUserCardData(userCards);

				return userCards;
			}
		}

		// A missing or empty list returns null and skips SetUserCardData.
		return null;
	}
}
