/*
 * Builds the stage-reward-total request from a category and an event id, written into a dictionary
 * from ApiDataManager.RequestParam. The category is stored as the enum itself.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// ステージ報酬累計取得API　リクエストパラメータ検証
/// </summary>
public class StageRewardInfoListRequestParam : RequestPack
{
	public int category { get; set; }
	public int event_id { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam(AppDefine.EventType category, int event_id)
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();

		request["category"] = category;
		request["event_id"] = event_id;
		
		return request;
	}
}
