/*
 * Data holder for upcoming reward progress in three score categories. Each Score holds current,
 * next and remaining score values, plus the list of Reward entries tied to them.
 */
using System.Collections.Generic;


// 次の報酬スコアのお手伝い.
public class EventNextRewardScore {
	public Score high_score_single { get; set; }    // ハイスコア上位X位リターン.
	public Score total_score_single { get; set; }   // 累計スコア上位X位リターン.
	
	public Score final_high_score_single { get; set; }	// 最終ハイスコア順位リターン.
	
	public class Reward {
		public int category { get; set; }
		public int reward_number { get; set; }
		public int obj_kind { get; set; }
		public int obj_id { get; set; }
		public int obj_value { get; set; }
	}
	
	public class Score {
		public int score { get; set; }
		public int next_score { get; set; }
		public int rest_score { get; set; }
		public List<Reward> reward { get; set; }
	}
}
