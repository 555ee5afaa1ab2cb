/*
 * Unpacks a list of stage reward entries into StageRewardListInfo objects and returns the list. If
 * the first entry's category, cast to AppDefine.EventType, is IP, the list is also handed to
 * EventInfoManager. For any other category the list is only returned. A missing or empty list
 * returns null.
 */
using System.Collections;
using System.Collections.Generic;

public class StageRewardInfoListResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public StageRewardInfoListResponseParam()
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
		System.Collections.IList eventStageReward = Data.Utility.GetChildAsList(api_return, api.ToString());


		// 子要素が取得できている場合は親子の親子パターンなので更に子要素の取得
		// 子 → 親 → 孫 → 子
		System.Collections.IList stageRewardList = eventStageReward;
		// Empty lists return here, and the loop below adds one entry per item. So whenever the
		// later non-empty check is reached, it always passes.
		if (stageRewardList == null || stageRewardList.Count <= 0) return null;

		// api_returnにあるJSON文字列情報のデータを取得し、それをJSONからオブジェクトに変換
		// クラスを動的に作成する
		System.Type childType = AppUtils.StringToType("StageRewardListInfo");

		// 要素数分の格納クラスを配列で作成

		List<StageRewardListInfo> informationList = new List<StageRewardListInfo>();

		foreach (IDictionary setHashItem in stageRewardList) {
			informationList.Add((StageRewardListInfo)DataTableUtil.ParseFromObject(setHashItem, childType));
		}

		if (informationList != null && informationList.Count > 0) {
			// Only element 0 decides the event type; the categories of the other entries are not
			// read.
			var eventType = (AppDefine.EventType)informationList [0].category;
			if (eventType == AppDefine.EventType.IP) {
				SingletonBase<EventInfoManager>.GetInstance ().UpdateIPEventStageRewardList (informationList);
			}
		}

		return informationList;
	}
}
