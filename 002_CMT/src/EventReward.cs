/*
 * Data holders for event reward results: total_score_single lists present-like records and
 * total_score lists plain integers. No behavior beyond storing values.
 */
using System.Collections.Generic;

// イベント報酬のお手伝い.
public class EventReward {
	public List<TotalScoreSingle> total_score_single { get; set; }  // 累計リターンリスト.
	public List<int> total_score { get; set; }  // 全体累計リターンリスト.
	
	public class TotalScoreSingle {
		public int id { get; set; }
		public int kind { get; set; }
		public int type { get; set; }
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
		
		/// <summary>
		/// A kind, id and value triple naming the granted object, nested inside each record.
		/// </summary>
		public class Obj {
			public int obj_kind { get; set; }
			public int obj_id { get; set; }
			public int obj_value { get; set; }
		}
	}
}
