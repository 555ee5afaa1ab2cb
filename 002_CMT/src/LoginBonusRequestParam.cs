/*
 * Builds the login bonus request: the common request parameters plus the current player's platform
 * id under platform_user_id.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ログインボーナスAPI リクエストパラメータ検証
/// </summary>
public class LoginBonusRequestParam : RequestPack
{
	public string platform_user_id { get; set; }

	/// <summary>
	/// リクエストパラメータ取得 (今のプレイヤーのもの)
	/// </summary>
	public static IDictionary GetRequestParam()
	{
		Dictionary<string, object> request = ApiDataManager.RequestParam();
		request["platform_user_id"] = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetPlatformId();
		return request;
	}
}
