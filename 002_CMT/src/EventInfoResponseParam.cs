/*
 * Unpacks the event-info response into a list of EventInfo, passes it to
 * EventInfoManager.UpdateEventInfoList and returns it. Unlike the card handlers, a missing or
 * empty list still calls UpdateEventInfoList, passing null, and then returns null.
 */
using System.Collections.Generic;
using System;
using System.Collections;

/// <summary>
/// イベント情報取得API　レスポンス検証
/// </summary>
public class EventInfoResponseParam : ResponseUnpack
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
			System.Collections.IDictionary apiReturn = Data.Utility.GetChildAsDict(dict, "api_return");
			System.Collections.IList apiData = Data.Utility.GetChildAsList(apiReturn, api.ToString());

			if (apiData == null || apiData.Count <= 0)
			{
				//リストが無い時はnullで更新
				SingletonBase<EventInfoManager>.GetInstance().UpdateEventInfoList(null);
				return null;
			}
			// classを読み込む
			Type eventInfoType = AppUtils.StringToType("EventInfo");

			List<EventInfo> eventInfoList = new List<EventInfo>();

			int index = 0;
			// Each row must be an IDictionary, or the cast throws. Rows are added in the order the
			// server sent them.
			foreach (IDictionary row in apiData)
			{
				eventInfoList.Add((EventInfo)DataTableUtil.ParseFromObject(row, eventInfoType));
				++index;
			}


			// APIデータ更新
			SingletonBase<EventInfoManager>.GetInstance().UpdateEventInfoList(eventInfoList);
			return eventInfoList;
		}
		return null;
	}
}
