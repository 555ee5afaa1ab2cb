/*
 * Builds the request body for the puzzle-clear API from two singletons: the selected stage from
 * PuzzleStageSelectInfo and the play results from PuzzlePlayLogInfo. The static CreateRequestParam
 * writes each key into a dictionary from ApiDataManager.RequestParam. The skill and piece entries
 * are nested dictionaries from the same factory.
 */
using System.Collections.Generic;

/// <summary>
/// パズルゲームクリアAPI リクエストパラメータ検証
/// </summary>
public class PuzzleFinishRequestParam : RequestPack
{
	public int category { get; set; }
	public int event_id { get; set; }
	public int world_id { get; set; }
	public int area_id { get; set; }
	public int stage_id { get; set; }
	public int star_1 { get; set; }
	public int star_2 { get; set; }
	public int star_3 { get; set; }
	public int play_result { get; set; }
	public int score { get; set; }
	public int combo { get; set; }
	public int turn_surplus_count { get; set; }
	public Dictionary<string, object> skill { get; set; }
	public Dictionary<string, object> piece { get; set; }

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	/// <returns>リクエストパラメータ</returns>
	public static System.Collections.IDictionary CreateRequestParam()
	{
		Dictionary<string,object> request = ApiDataManager.RequestParam();

		// The event type enum is cast to int for category.
		request["category"] = (int)SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType;
		request["event_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventId;
		request["world_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectWorldId;
		request["area_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectAreaId;
		request["stage_id"] = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageId;
		PuzzlePlayLogInfo playLog = SingletonBase<PuzzlePlayLogInfo>.GetInstance();
		// The star count is split into three 0/1 flags. For example, StarNum 2 gives star_1=1,
		// star_2=1 and star_3=0.
		request["star_1"] = (playLog.StarNum > 0) ? 1 : 0;
		request["star_2"] = (playLog.StarNum > 1) ? 1 : 0;
		request["star_3"] = (playLog.StarNum > 2) ? 1 : 0;
		request["play_result"] = (int)playLog.PlayStatus;
		request["score"] = playLog.Score;
		request["combo"] = playLog.MaxCombo;
		request["turn_surplus_count"] = playLog.RemainingTurn;

		Dictionary<string, object> skill = ApiDataManager.RequestParam();
		List<int> skillPieceNums = playLog.SkillPieceNums;
		List<int> skillUsedCounts = playLog.SkillUsedCounts;
		
		// In the Infinity event the whole skill lists are sent. Otherwise only their first element
		// is sent, or 0 when a list is null.
		if (SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectEventType == AppDefine.EventType.Infinity)
		{// 無限回廊
			skill["piece"] = skillPieceNums;
			skill["used"] = skillUsedCounts;
		}
		else
		{// 無限回廊以外
			// A non-null list must hold at least one element, since index 0 is read without a
			// Count check.
			skill["piece"] = (skillPieceNums != null) ? skillPieceNums[0] : 0;
			skill["used"]  = (skillUsedCounts != null) ? skillUsedCounts[0] : 0;
		}

		request["skill"] = skill;

		// The per-color, per-type and per-mix delete counts are grouped under one nested piece
		// dictionary.
		Dictionary<string,object> piece = ApiDataManager.RequestParam();
		piece["color"] = playLog.DeletePieceColorCountList;
		piece["type"] = playLog.DeletePieceTypeCountList;
		piece["mix"] = playLog.DeletePieceMixCountList;
		request["piece"] = piece;

		return request;
	}
}
