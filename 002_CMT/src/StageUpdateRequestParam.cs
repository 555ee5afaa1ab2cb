/*
 * Builds the stage-update request from explicit stage coordinates and a map-object status. The
 * values are written into a dictionary from ApiDataManager.RequestParam.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ステージ更新API リクエストパラメータ検証
/// </summary>
public class StageUpdateRequestParam : RequestPack
{
	public int category { get; set; }
	public int event_id { get; set; }
	public int world_id { get; set; }
	public int area_id { get; set; }
	public int stage_id { get; set; }
	public int object_status { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam(AppDefine.EventType category, int event_id, int world_id, int area_id, int stage_id, AppDefine.MapObjectGetStatus object_status)
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();

		request["category"] = category;
		request["event_id"] = event_id;
		request["world_id"] = world_id;
		request["area_id"] = area_id;
		request["stage_id"] = stage_id;
		// object_status is cast to int, while category above is stored as the enum itself.
		request["object_status"] = (int)object_status;

		return request;
	}
}
