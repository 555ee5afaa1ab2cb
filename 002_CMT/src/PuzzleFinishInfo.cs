/*
 * Carries the outcome of a finished puzzle: score, high scores, stage states and points as plain
 * properties, plus ranking data keyed by integer. ResponseDict fills that ranking data from a
 * parsed API result dictionary. It rebuilds before_rank, after_rank, is_rank_up and ranking_info
 * in that order, converting each string key to int. The first three map keys to ranks or flags.
 * ranking_info maps each key to a list of RankingInfo rows whose rank comes from the inner key.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class PuzzleFinishInfo
{
	public enum RankingType
	{
		Myself =0,
		Other =1,
	}
	/// <summary>
	/// Keys are the int form of the response's string keys; each ResponseDict call replaces these
	/// dictionaries.
	/// </summary>
	public Dictionary<int, int> before_rank;
	public Dictionary<int, int> after_rank;
	public Dictionary<int, bool> is_rank_up;
	public Dictionary<int, List<RankingInfo>> ranking_info;
	/** スコア */
	public int score { get; set; }
	/** 今回クリア時のハイスコア（ハイスコア更新した場合も含む） */
	public int high_score { get; set; }
	/** ハイスコア更新が発生したかどうか @see GameDefine */
	public int high_score_renew { get; set; }

	/** 敵の出現状態（クリアでの精霊出現） */
	public VillainsEncounter encounter_villains { get; set; }

	/** 獲得キャラ @see Data.CharaData */
	public object chara { get; set; }

	public object chara_list { get; set; }

	/** ステージ状態（ステージクリア結果状態） */
	public StageStatus stage_update { get; set; }

	/** ステージ状態（次ステージ開始時状態） */
	public StageStatus next_stage { get; set; }
	/** 付与したトレジャーポイント */
	public int point { get; set; }
	/** 付与したトレジャーパワーポイント */
	public int spacial_skill_point { get; set; }
	/** 総トレジャーポイント */
	public int total_point { get; set; }

	/** イベント前ハイスコア */
	public int event_before_high_score { get; set; }
	/** イベント後ハイスコア */
	public int event_after_high_score { get; set; }
	/** イベントハイスコア更新が発生したかどうか @see GameDefine */
	public bool event_high_score_renew { get; set; }

	public class RankingInfo
	{
		public int rank { get; set; }
		public int user_id { get; set; }
		public string name { get; set; }
		public int chara_id { get; set; }
		public int total_point { get; set; }
		public int high_score { get; set; }
		public int total_score { get;set; }
		public bool is_own { get; set; }
	}

	public void ResponseDict(IDictionary apiResult)
	{//ResultDataの情報で更新。

		#region Ranking
		// Ranking rank
		before_rank = new Dictionary<int, int>();
		var check_ranking 
			= Data.Utility.GetChildAsDict(apiResult, "before_rank");
		// When before_rank is absent the method returns here, so after_rank, is_rank_up and
		// ranking_info keep whatever an earlier call left in them, or null on first use.
		if (check_ranking == null)return;

		foreach (KeyValuePair<string, object> before_data in (check_ranking as Dictionary<string, object>))
		{
			// Convert.ToInt32 throws on a non-numeric key, which stops the rest of the update.
			var key = Convert.ToInt32(before_data.Key);
			before_rank.Add(key, Convert.ToInt32(before_data.Value));
		}

		// Ranking rank
		after_rank = new Dictionary<int, int>();
		check_ranking
			= Data.Utility.GetChildAsDict(apiResult, "after_rank");
		foreach (KeyValuePair<string, object> after_data in (check_ranking as Dictionary<string, object>))
		{
			var key = Convert.ToInt32(after_data.Key);
			after_rank.Add(key, Convert.ToInt32(after_data.Value));
		}

		// Ranking rank
		is_rank_up = new Dictionary<int, bool>();
		check_ranking
			= Data.Utility.GetChildAsDict(apiResult, "is_rank_up");
		foreach (KeyValuePair<string, object> rankup_data in (check_ranking as Dictionary<string, object>))
		{
			var key = Convert.ToInt32(rankup_data.Key);
			is_rank_up.Add(key, Convert.ToBoolean(rankup_data.Value));
		}

		// Ranking detail(自分の隣の人情報)
		ranking_info = new Dictionary<int, List<RankingInfo>>();
		check_ranking
			= Data.Utility.GetChildAsDict(apiResult, "ranking_info");

		// The RankingInfo type is resolved once, before the loop, and reused for every row.
		var convertTypeRanking = AppUtils.StringToType(typeof(RankingInfo).FullName);

		foreach (KeyValuePair<string, object> ranking_data in (check_ranking as Dictionary<string, object>))
		{
			var masterKey = Convert.ToInt32(ranking_data.Key);
			var valueData = ranking_data.Value as Dictionary<string, object>;
			if (valueData == null)
			{
				// A value that is not a dictionary ends the whole loop, so no later keys are
				// added.
				break;
			}

			var rankInfoList = new List<RankingInfo>();
			foreach (KeyValuePair<string, object> one_ranking_data in valueData)
			{
				var rank = Convert.ToInt32(one_ranking_data.Key);
				// Example: inner key "3" yields a RankingInfo whose rank is set to 3, replacing
				// any rank parsed from the value itself.
				var oneRankData = (RankingInfo)DataTableUtil.ParseFromObject(one_ranking_data.Value, convertTypeRanking);
				oneRankData.rank = rank;
				rankInfoList.Add(oneRankData);
			}
			ranking_info.Add(masterKey, rankInfoList);
		}
		#endregion
	}
}
