/*
 * Builds the stage-detail request keyed by category, event, world and area. The parameterless
 * overload reads the current selection from PuzzleStageSelectInfo and delegates to the explicit
 * overload. The explicit overload writes the four keys into a dictionary from
 * ApiDataManager.RequestParam.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ステージ詳細API　リクエストパラメータ検証
/// </summary>
public class StageListRequestParam : RequestPack
{
	public int category { get; set; }
	public int event_id { get; set; }
	public int world_id { get; set; }
	public int area_id  { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam()
	{
		return CreateRequestParam(
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectWorldId,
			SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectAreaId);
	}

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam(AppDefine.EventType category,int event_id,int world_id,int area_id)
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();

		// category is stored as the enum value itself, not cast to int as the puzzle start and
		// finish requests do.
		request["category"] = category;
		request["event_id"] = event_id;
		request["world_id"] = world_id;
		request["area_id"]  = area_id;

		return request;
	}
}
