/*
 * Builds the stage-reward request keyed by category, event, world, area and stage. The
 * parameterless overload takes all five from the current PuzzleStageSelectInfo selection and
 * delegates to the explicit overload, which fills a dictionary from ApiDataManager.RequestParam.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ステージ報酬獲得取得API　リクエストパラメータ検証
/// </summary>
public class StageRewardRequestParam : RequestPack
{
	public int category { get; set; }
	public int event_id { get; set; }
	public int world_id { get; set; }
	public int area_id  { get; set; }
	public int stage_id { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam()
	{
		// Reads the singleton five times, so all values reflect the selection at the moment of the
		// call.
		return CreateRequestParam(
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectWorldId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectAreaId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId);
	}

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam(AppDefine.EventType category,int event_id,int world_id,int area_id,int stage_id)
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();

		// category is stored as the enum value, not as an int.
		request["category"] = category;
		request["event_id"] = event_id;
		request["world_id"] = world_id;
		request["area_id"]  = area_id;
		request["stage_id"] = stage_id;

		return request;
	}
}
