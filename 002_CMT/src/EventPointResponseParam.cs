/*
 * Unpacks the event-point response. The dictionary under the API's name in api_return becomes an
 * EventPointInfo, which is passed to EventInfoManager.UpdateEventPoint and returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントポイント取得API　レスポンス検証
/// </summary>
public class EventPointResponseParam : ResponseUnpack
{
	/// <summary>
	/// レスポンスの展開
	/// </summary>
	/// <param name="api"></param>
	/// <param name="json"></param>
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		object data = base.Unpack(api, json);
		
		if(data == null)
		{
			return null;
		}

		if (IsDict())
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			IDictionary apiReturn = Data.Utility.GetChildAsDict(dict, "api_return");
			IDictionary apiData = Data.Utility.GetChildAsDict(apiReturn, api.ToString());

			// With no entry, the manager is left untouched and null is returned.
			if (apiData == null)
			{
				return null;
			}

			// classを読み込む
			Type type = AppUtils.StringToType("EventPointInfo");

			EventPointInfo eventPointInfo = (EventPointInfo)DataTableUtil.ParseFromObject(apiData, type);
			// APIデータ更新
			SingletonBase<EventInfoManager>.GetInstance().UpdateEventPoint(eventPointInfo);
			return eventPointInfo;
		}
		return null;
	}
}
