/*
 * Data holder for final infinite-puzzle rewards. It has a list of FinalHighScoreSingle records,
 * each with sender and recipient ids, kind, type and status codes, an Obj reward, text fields and
 * date strings, plus a plain list of ints.
 */
using System.Collections.Generic;

// 無限ぱずるイベント最終報酬のお手伝い.
public class PuzzleRewardWeeklyFinal {
	public List<FinalHighScoreSingle> final_high_score_single { get; set; } // 最終ハイスコア報酬リスト.
	public List<int> high_score { get; set; }
	
	public class FinalHighScoreSingle {
		public int id { get; set; }
		public int kind { get; set; }
		public int type { get; set; }
		/// <summary>
		/// Kept as an int rather than a bool, so it can hold values other than 0 and 1.
		/// </summary>
		public int expired_flag { get; set; }
		public int from_user_id { get; set; }
		public string from_name { get; set; }
		public int user_id { get; set; }
		public int status { get; set; }
		public Obj obj { get; set; }
		public string title { get; set; }
		public string comment { get; set; }
		public int chara_id_1 { get; set; }
		public string sns_image { get; set; }
		public string from_date { get; set; }
		public string to_date { get; set; }
		public string insert_date { get; set; }
		public string update_date { get; set; }
		
		public class Obj {
			public int obj_kind { get; set; }
			public int obj_id { get; set; }
			public int obj_value { get; set; }
		}
	}
}
