/*
 * Unpacks the news popup response into a List of News and splits it by category_id. Entries with
 * category_id 30 are stored in GamePlayData as map_banner; all others are stored as news. Only the
 * news list is returned. Both stored lists are replaced on every call, even when one is empty.
 */
using System.Collections.Generic;

public class UserNewsPopupResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public UserNewsPopupResponseParam()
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
		System.Collections.IList newsList = Data.Utility.GetChildAsList(api_return, api.ToString());
		System.Type childType = AppUtils.StringToType("News");
		System.Type genericType = Data.Utility.CreateGenericType(typeof(List<>), childType);
		List<News> data = (List<News>)DataTableUtil.ParseFromObject(newsList, genericType);

		var newsTemp = new List<News>();
		var mapBannerTemp = new List<News>();

		// Example: category ids 10, 30, 20 give news [10, 20] and map_banner [30], keeping the
		// original order.
		foreach (var item in data) {
			if (item.category_id == 30) {
				mapBannerTemp.Add(item);
			}
			else {
				newsTemp.Add(item);
			}
		}

		// 一覧のお知らせ
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.news, newsTemp);
		// マップのバナー(検索、表示がしやすいためデータ分け)
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.map_banner, mapBannerTemp);

		return newsTemp;
	}
}
