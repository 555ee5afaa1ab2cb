/*
 * Unpacks the event-map-object response. The dictionary under the API's name in api_return is
 * converted to EventMapObjectInfo, stored in GamePlayData as event_map_object_info and returned.
 * EventMapObjectInfo, declared below, is the target type, resolved by name through StringToType.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベントマップオブジェクト取得API　レスポンス検証
/// </summary>
public class EventMapObjectInfoResponseParam : ResponseUnpack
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
			IDictionary apiReturn = Data.Utility.GetChildAsDict(dict, "api_return");
			IDictionary apiData = Data.Utility.GetChildAsDict(apiReturn, api.ToString());

			// A missing entry returns null before anything is stored in GamePlayData.
			if (apiData == null)
			{
				return null;
			}

			// classを読み込む
			Type eventMapObjectInfoType = AppUtils.StringToType("EventMapObjectInfo");

			EventMapObjectInfo eventMapObjectInfo = (EventMapObjectInfo)DataTableUtil.ParseFromObject(apiData, eventMapObjectInfoType);

			// APIデータ更新
			SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.event_map_object_info, eventMapObjectInfo);

			return eventMapObjectInfo;
		}

		return null;
	}
}

/// <summary>
/// イベントマップオブジェクト情報　レスポンスデータ
/// </summary>
public class EventMapObjectInfo
{
	/// <summary>
	/// count_current and count_total are plain int properties that stay 0 unless set.
	/// </summary>
	public int count_current { get; set; }
	public int count_total { get; set; }
}
