/*
 * Unpacks a ranking event response into one EventRankingListInfo. The dictionary under api_return
 * and the API name is parsed, handed to EventRankingData.SetRankingList and returned. Null comes
 * back if base parsing fails, the root is not a dictionary, or the entry is missing.
 */
using System.Collections.Generic;

public class RankingSetEventResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public RankingSetEventResponseParam()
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

		System.Collections.IDictionary api_return = Data.Utility.GetChildAsDict(dict, "api_return");
		System.Collections.IDictionary rankingEventList = Data.Utility.GetChildAsDict(api_return, api.ToString());
		System.Collections.IDictionary data = rankingEventList;


		// A missing entry returns here, before SetRankingList, so the stored ranking list keeps
		// its previous value.
		if (data == null) return null;
		System.Type childType = AppUtils.StringToType("EventRankingListInfo");

		var rankingList = (EventRankingListInfo)DataTableUtil.ParseFromObject(data, childType);

		EventRankingData.GetInstance().SetRankingList(rankingList);

		return rankingList;
	}
}
