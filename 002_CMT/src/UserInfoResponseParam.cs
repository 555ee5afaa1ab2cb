/*
 * Unpacks the user info response into a UserInfo and stores it in GamePlayData as user_info. It
 * then pushes life and last_life_recover_date to LifeManager and to the player held by
 * GamePlayData, passes user_id to SmartBeat, and returns the object.
 */
using System.Collections.Generic;

public class UserInfoResponseParam : ResponseUnpack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public UserInfoResponseParam()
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
		// api_returnから親階層を外す
		System.Collections.IDictionary configPackageInfo = Data.Utility.GetChildAsDict(api_return, api.ToString());

		// api_returnにあるJSON文字列情報のデータを取得し、それをJSONからオブジェクトに変換
		// クラスを動的に作成する
		System.Type childType = AppUtils.StringToType("UserInfo");

		var data = (UserInfo)DataTableUtil.ParseFromObject(configPackageInfo, childType);

		// ユーザーデータ更新
		GamePlayData.GetInstance().UpdateApiData(ApiDataType.user_info, data);

		// これをいれないとライフがLifeManager.cs内で値が更新されず、ホーム、マップで表示されないバグが発生します。
		SingletonMonoBehaviour<LifeManager>.GetInstance().SetCurrentLife(data.life, data.last_life_recover_date);

		// ゲームプレイデータに登録したユーザーデータから現在ライフ取り出せるように、代入処理を変更
		SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.UpdateLifeInfo(data.life, data.last_life_recover_date);

		// The user id is passed to SmartBeat only after all local state updates are done.
		SmartBeat.SmartBeat.setUserId(data.user_id);
		return data;
	}
}
