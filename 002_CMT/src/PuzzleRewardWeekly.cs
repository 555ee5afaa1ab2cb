/*
 * Data holder for weekly infinite-puzzle rewards: single and overall lists for both high score and
 * total score. Each RewardInfo has a score, a received flag and a date string.
 */
using System.Collections.Generic;

// 無限ぱずるイベント週刊報酬のお手伝い.
public class PuzzleRewardWeekly {
	public List<RewardInfo> high_score_single { get; set; } // ハイスコア上位X位報酬リスト.
	public List<RewardInfo> high_score { get; set; }  // ハイスコア全体X位報酬リスト.
	public List<RewardInfo> total_score_single { get; set; }    // 累計スコア上位X位報酬リスト.
	public List<RewardInfo> total_score { get; set; } // 累計スコア全体X位報酬リスト.

	public class RewardInfo {
		public int event_id { get; set; }
		public int reward_id { get; set; }
		public int score { get; set; }
		public bool is_received { get; set; }
		public string reward_date { get; set; }
	}
}
