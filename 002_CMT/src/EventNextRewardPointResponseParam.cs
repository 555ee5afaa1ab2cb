/*
 * Unpacks the next-reward response. The dictionary under the API's name in api_return is converted
 * to EventNextRewardInfo, passed to EventInfoManager.UpdateEventNextReward and returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントランキング終了直後の報酬情報取得  API　レスポンス検証
/// </summary>
public class EventNextRewardPointResponseParam : ResponseUnpack
{
	/// <summary>
	/// レスポンスの展開
	/// </summary>
	/// <param name="api"></param>
	/// <param name="json"></param>
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		object data = base.Unpack(api, json);

		if (data == null)
		{
			return null;
		}

		if (IsDict())
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			System.Collections.IDictionary apiReturn = Data.Utility.GetChildAsDict(dict, "api_return");
			System.Collections.IDictionary apiData = Data.Utility.GetChildAsDict(apiReturn, api.ToString());

			// With no entry, null is returned and EventInfoManager is not updated, so a caller
			// cannot tell this apart from a failed base unpack.
			if (apiData == null)
			{
				return null;
			}
			
			// classを読み込む
			Type type = AppUtils.StringToType("EventNextRewardInfo");
			EventNextRewardInfo eventNextRewardInfo = (EventNextRewardInfo)DataTableUtil.ParseFromObject(apiData, type);

			// APIデータ更新
			SingletonBase<EventInfoManager>.GetInstance().UpdateEventNextReward(eventNextRewardInfo);

			return eventNextRewardInfo;
		}
		return null;
	}
}
