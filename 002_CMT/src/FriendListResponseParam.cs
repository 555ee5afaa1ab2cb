/*
 * Unpacks the friend-list response. Each dictionary row under the API's name in api_return becomes
 * a FriendInfoSer, and the list is stored in GamePlayData as friend_list_server. The list is not
 * returned: every path ends in null, so callers must read GamePlayData.
 */
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ユーザー詳細 フレンドリスト取得:API　レスポンス検証
/// </summary>
public class FriendListResponseParam : ResponseUnpack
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
			System.Collections.IList apiData = Data.Utility.GetChildAsList(apiReturn, api.ToString());

			// An empty or missing list skips the store entirely.
			if (apiData != null && apiData.Count > 0)
			{
				// classを読み込む
				Type type = AppUtils.StringToType("FriendInfoSer");

				List<FriendInfoSer> friendList = new List<FriendInfoSer>();

				int index = 0;
				foreach (IDictionary row in apiData)
				{
					friendList.Add((FriendInfoSer)DataTableUtil.ParseFromObject(row, type));
					++index;
				}
				// APIデータ更新
				SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.friend_list_server, friendList);
			}
		}
		return null;
	}

	
}
