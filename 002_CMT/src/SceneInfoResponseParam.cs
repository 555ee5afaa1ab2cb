/*
 * Unpacks the scene info response. The dictionary under api_return, then under the API's name, is
 * parsed into a SceneInfo, stored in GamePlayData as scene_info and returned. Null is returned as
 * soon as any level is missing.
 */
using System.Collections.Generic;

public class SceneInfoResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public SceneInfoResponseParam()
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
		// Both api_return and its child are checked here, so a response missing either one never
		// reaches the update steps below.
		if (api_return == null) return null;

		// 子要素が取得できている場合は親子の親子パターンなので更に子要素の取得
		// 子 → 親 → 孫 → 子
		System.Collections.IDictionary configPackageInfo = Data.Utility.GetChildAsDict(api_return, api.ToString());
		if (configPackageInfo == null) return null;
		System.Type childType = AppUtils.StringToType("SceneInfo");

		var data = (SceneInfo)DataTableUtil.ParseFromObject(configPackageInfo, childType);

		// ユーザーデータ更新
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.scene_info, data);
		// SetReleaseNormalStageLimit runs only after the scene_info update above. It is skipped
		// whenever an earlier step returned null.
		StageMasterData.SetReleaseNormalStageLimit();
		return data;
	}
}
