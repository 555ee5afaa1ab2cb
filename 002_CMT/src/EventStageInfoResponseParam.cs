/*
 * Unpacks the event-stage response. The dictionary under the API's name in api_return is converted
 * to EventStageInfo, passed to the static EventStageInfo.UpdateInfo and returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントステージ情報取得API　レスポンス検証
/// </summary>
public class EventStageInfoResponseParam : ResponseUnpack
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

			if (apiData == null)
			{
				return null;
			}

			// classを読み込む
			Type type = AppUtils.StringToType("EventStageInfo");

			EventStageInfo eventStageInfo = (EventStageInfo)DataTableUtil.ParseFromObject(apiData, type);

			// The same object that is returned is the one handed to UpdateInfo.
			EventStageInfo.UpdateInfo(eventStageInfo);

			return eventStageInfo;
		}
		return null;
	}
}
