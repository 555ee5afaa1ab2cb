/*
 * Unpacks a stage status list. Each dictionary in the list under api_return and the API name
 * becomes a StageStatus. The whole list is then passed to StageList.UpdateData, keyed by the first
 * element's category and event_id, and returned. A missing or empty list returns null and leaves
 * StageList untouched.
 */
using System.Collections;
using System.Collections.Generic;

public class StageListResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public StageListResponseParam()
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
		System.Collections.IList stageStatusList = Data.Utility.GetChildAsList(api_return, api.ToString());

		// 子要素が取得できている場合は親子の親子パターンなので更に子要素の取得
		// 子 → 親 → 孫 → 子
		System.Collections.IList stageList = stageStatusList;
		// The count check guarantees that informationList[0] exists further down.
		if (stageList == null || stageList.Count <= 0) return null;

		// api_returnにあるJSON文字列情報のデータを取得し、それをJSONからオブジェクトに変換
		// クラスを動的に作成する
		System.Type childType = AppUtils.StringToType("StageStatus");

		// 要素数分の格納クラスを配列で作成
		List<StageStatus> informationList = new List<StageStatus>();

		foreach (IDictionary setHashItem in stageList) {
			informationList.Add((StageStatus)DataTableUtil.ParseFromObject(setHashItem, childType));
		}

		// 情報に格納
		StageStatus stageStatus = informationList[0];
		// Only the first element's category and event_id are read, so every entry is filed under
		// that one category and event.
		StageList.UpdateData(stageStatus.category, stageStatus.event_id, informationList);

		return informationList;
	}
}
