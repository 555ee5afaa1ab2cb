/*
 * Builds the request body for the event progress update API.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// イベント進行更新API リクエストパラメータ検証
/// </summary>
public class EventProgressUpdateRequestParam : RequestPack
{
	public int game_id { get; set; }	// イベントID
	public int step { get; set; }		// 進行段階

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	public static IDictionary CreateRequestParam(int game_id, int step)
	{
		// Starts from the common parameters that ApiDataManager supplies, then adds the two values
		// under their API key names.
		Dictionary<string, object> request = ApiDataManager.RequestParam();
		request["game_id"] = game_id;
		request["step"] = step;
		return request;
	}
}
