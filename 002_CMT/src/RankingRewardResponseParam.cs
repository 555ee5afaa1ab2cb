/*
 * Unpacks a ranking reward response. The list under api_return and the API's name is converted in
 * one call into a List of FriendRankingCompensation. That list is stored in GamePlayData as
 * ranking_reward and returned. Null is returned if parsing fails, the root is not a dictionary, or
 * the list is missing.
 */
using System.Collections.Generic;

public class RankingRewardResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public RankingRewardResponseParam()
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
		System.Collections.IList rankingReward = Data.Utility.GetChildAsList(api_return, api.ToString());
		if (rankingReward == null) return null;
		System.Type childType = AppUtils.StringToType("FriendRankingCompensation");

		// The element type is looked up by name and wrapped in List<>, so ParseFromObject converts
		// the whole list at once instead of item by item.
		System.Type genericType = Data.Utility.CreateGenericType(typeof(List<>), childType);
		var data = (List<FriendRankingCompensation>)DataTableUtil.ParseFromObject(rankingReward, genericType);

		// ユーザーデータ更新
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.ranking_reward, data);

		return data;
	}
}
