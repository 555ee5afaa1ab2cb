/*
 * Unpacks the event-reward list response. The dictionary under the API's name in api_return is
 * converted to EventRewardReceiveInfoList, passed to
 * EventInfoManager.UpdateDropEventPointRewardList and returned.
 */
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// イベント報酬情報取得API　レスポンス検証
/// </summary>
public class EventRewardInfoListResponseParam : ResponseUnpack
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

		if(IsDict())
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			System.Collections.IDictionary apiReturn = Data.Utility.GetChildAsDict(dict, "api_return");
			System.Collections.IDictionary apiData = Data.Utility.GetChildAsDict(apiReturn, api.ToString());

			// With no entry, null is returned before the manager is updated. The same happens when
			// the base unpack fails or the data is not a dictionary.
			if (apiData == null)
			{
				return null;
			}
			
			// classを読み込む
			Type type = AppUtils.StringToType("EventRewardReceiveInfoList");

			EventRewardReceiveInfoList eventRewardReceiveInfoList = (EventRewardReceiveInfoList)DataTableUtil.ParseFromObject(apiData, type);

			// APIデータ更新
			SingletonBase<EventInfoManager>.GetInstance().UpdateDropEventPointRewardList(eventRewardReceiveInfoList);

			return eventRewardReceiveInfoList;
		}
		return null;
	}
}
