/*
 * Reads the unreceived friend-request count stored under the API's name in api_return. It pushes
 * that count to the FriendReceive notice badge and returns it as an int.
 */
using System.Collections.Generic;

/// <summary>
/// FRIENDS リクエスト一覧取得 未受信数取得　APIレスポンス検証
/// </summary>
public class FriendRequestReceiveCountResponseParam : ResponseUnpack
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
			Dictionary<string, object> apiReturn = (Dictionary<string, object>)Data.Utility.GetChildAsDict(dict, "api_return");
			
			if (apiReturn == null)
			{
				return null;
			}

			// Logs every api_return entry as key=>value.
			foreach (KeyValuePair<string, object> pair in apiReturn)
			{
				Log.i(pair.Key + "=>" + pair.Value);
			}
			int num = 0;
			string key = api.ToString();
			if (apiReturn.ContainsKey(key) && apiReturn[key] != null)
			{
				// The value is unboxed to long first and then narrowed, since unboxing a boxed
				// long straight to int throws. A missing or null entry leaves num at 0, which is
				// still sent to the badge.
				num = (int)((long)apiReturn[key]);
			}

			// 通知数に反映(右上の通知アイコン)
			NoticeNumBadgeInfo.GetInstance().UpdateNum(NoticeNumBadgeInfo.NoticeKind.FriendReceive, num);

			return num;
		}
		return null;
	}
}
