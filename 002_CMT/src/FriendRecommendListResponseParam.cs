/*
 * Unpacks the recommended-friend response. Each dictionary row under the API's name in api_return
 * becomes a FriendInfoSer. The list is stored in GamePlayData as friend_recommend_list and, unlike
 * the friend-list handler, also returned.
 */
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ユーザー詳細 フレンド推奨リストを取得API　レスポンス検証
/// </summary>
public class FriendRecommendListResponseParam : ResponseUnpack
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
			System.Collections.IList apiData = Data.Utility.GetChildAsList(apiReturn, api.ToString());

			// An empty or missing list returns null without touching GamePlayData.
			if (apiData == null || apiData.Count <= 0)
			{
				return null;
			}

			// classを読み込む
			Type type = AppUtils.StringToType("FriendInfoSer");

			List<FriendInfoSer> friendInfoSerList = new List<FriendInfoSer>();
			
			foreach (IDictionary row in apiData)
			{
				friendInfoSerList.Add((FriendInfoSer)DataTableUtil.ParseFromObject(row, type));
			}
			// APIデータ更新
			SingletonMonoBehaviour<GamePlayData>.GetInstance().UpdateApiData(ApiDataType.friend_recommend_list, friendInfoSerList);

			// Returned only after the store.
			return friendInfoSerList;
		}
		return null;
	}


}
