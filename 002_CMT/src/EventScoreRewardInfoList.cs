/*
 * Data holder with reward lists for three score categories. Each RewardInfo ties an event, a
 * reward id and a score value to a received flag and a date string.
 */
using System.Collections.Generic;

// イベント報酬情報のお手伝い.
public class EventScoreRewardInfoList {
	public List<RewardInfo> high_score_single { get; set; }		// ハイスコア個人:ハイスコアに対する報酬リスト.
	public List<RewardInfo> final_high_score_single { get; set; }	// 最終ハイスコア個人:ハイスコアに対する報酬リスト
	public List<RewardInfo> total_score_single { get; set; }	// 累計スコア個人:累計スコアに対する報酬リスト.
	
	public class RewardInfo {
		public int event_id { get; set; }
		public int reward_id { get; set; }
		public int score { get; set; }
		public bool is_received { get; set; }
		public string reward_date { get; set; }
	}
}
