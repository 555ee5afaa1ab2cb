/*
 * Builds the request body for the puzzle continue API from a continue kind and the player's
 * platform id.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// パズルコンティニューAPI リクエストパラメータ検証
/// </summary>
public class PuzzleContinueRequestParam : RequestPack
{
	public int continue_id { get; set; }		// コンティニューの種類 (ContinueMasterData の id)
	public string platform_user_id { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	public static IDictionary CreateRequestParam(AppDefine.ContinueKind kind)
	{
		Dictionary<string, object> request = ApiDataManager.RequestParam();
		// The enum's integer value is sent as continue_id; the keys match the property names
		// above.
		request["continue_id"] = (int)kind;
		request["platform_user_id"] = SingletonMonoBehaviour<GamePlayData>.GetInstance().Player.GetPlatformId();
		return request;
	}
}
