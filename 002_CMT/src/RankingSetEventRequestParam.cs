/*
 * Builds a ranking request for an event. The game id and current schedule id come from the given
 * EventInfo, and limit and offset control paging.
 */
using System.Collections;
using System.Collections.Generic;

public class RankingSetEventRequestParam : RequestPack
{
	public int game_id { get; set; }

	public int schedule_id { get; set; }

	public int limit { get; set; }

	public int offset { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static IDictionary CreateRequestParam(EventInfo info, int limit, int offset)
	{
		// Negative offsets are clamped, so -5 becomes 0. The limit is passed as given.
		if (offset < 0)
		{
			offset = 0;
		}

		Dictionary<string,object> request = ApiDataManager.RequestParam();
        request["game_id"] = info.id;
        request["schedule_id"]	= info.current_schedule_id;
		request["limit"] = limit;
		request["offset"] = offset;
		
		return request;
	}
}
