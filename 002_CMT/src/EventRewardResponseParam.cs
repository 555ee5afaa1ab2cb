/*
 * Unpacks the reward-receive response. The dictionary under the API's name in api_return is
 * converted to EventReceiveRewardListInfo. It is handed to PuzzlePlayLogInfo.SetEventRewardData,
 * not to EventInfoManager, and then returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベント報酬の受け取り  API　レスポンス検証
/// </summary>
public class EventRewardResponseParam : ResponseUnpack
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

		if(IsDict())
		{
			Dictionary<string, object> dict = m_Data as Dictionary<string, object>;
			System.Collections.IDictionary apiReturn = Data.Utility.GetChildAsDict(dict, "api_return");
			System.Collections.IDictionary apiData = Data.Utility.GetChildAsDict(apiReturn, api.ToString());

			// With no entry, null is returned and the play log's reward data is not set.
			if(apiData == null)
			{
				return null;
			}
			
			// classを読み込む
			Type type = AppUtils.StringToType("EventReceiveRewardListInfo");

			EventReceiveRewardListInfo eventReceiveRewardListInfo = (EventReceiveRewardListInfo)DataTableUtil.ParseFromObject(apiData, type);

			// APIデータ更新
			SingletonBase<PuzzlePlayLogInfo>.GetInstance().SetEventRewardData(eventReceiveRewardListInfo);

			return eventReceiveRewardListInfo;
		}
		return null;
	}
}
