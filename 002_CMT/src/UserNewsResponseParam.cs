/*
 * Unpacks the user news list. Each dictionary in the list under api_return and the API name is
 * parsed into a UserNews. The list is stored in GamePlayData as user_news and returned. A missing
 * or empty list returns null and leaves the stored user news as it was.
 */
using System.Collections;
using System.Collections.Generic;

public class UserNewsResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public UserNewsResponseParam()
	{
	}

	/// <summary>
	/// レスポンスデータを解析し、クラスに格納します。
	/// </summary>
	/// <param name="api">APIとのやり取りを識別するためのID</param>
	/// <param name="json">送信対象オブジェクト</param>
	/// <returns>解析後のデータを格納したオブジェクト</returns>
	public override object Unpack(AppDefine.ApiDefine api, string json)
	{
		// 親クラスでのデータ解析に失敗している場合は何もしない
		if (base.Unpack(api, json) == null) return null;
		if (!this.IsDict()) return null;

        Dictionary<string, object> dict = (Dictionary<string, object>)this.m_Data;

		// api_returnを取得
		System.Collections.IDictionary api_return = Data.Utility.GetChildAsDict(dict, "api_return");
		System.Collections.IList userNewsList = Data.Utility.GetChildAsList(api_return, api.ToString());

		// 子要素が取得できている場合は親子の親子パターンなので更に子要素の取得
		// 子 → 親 → 孫 → 子
		System.Collections.IList news = userNewsList;
		if (news == null || news.Count <= 0) return null;

		// api_returnにあるJSON文字列情報のデータを取得し、それをJSONからオブジェクトに変換
		// クラスを動的に作成する
		System.Type childType = AppUtils.StringToType("UserNews");
		
		// 要素数分の格納クラスを配列で作成
		List<UserNews> informationList = new List<UserNews>();
		
		// The element type is resolved once, before the loop, and reused for every item.
		foreach (IDictionary setHashItem in news) {
			informationList.Add((UserNews)DataTableUtil.ParseFromObject(setHashItem, childType));
		}

		// ユーザーデータ更新
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.user_news, informationList);

		return informationList;
	}
}
