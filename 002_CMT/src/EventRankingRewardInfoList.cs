/*
 * Data holder that pairs a ranking band, from Rank.from to Rank.to, with the reward objects
 * granted for it.
 */
using System.Collections.Generic;
using System.Linq;

// イベントランキング報酬のお手伝い.
public class EventRankingRewardInfoList {
	public Rank rank { get; set; }
	public List<Obj> obj { get; set; }

	
	public class Rank {
		public int from { get; set; }
		public int to { get; set; }
	}

	public class Obj {
		public int obj_kind { get; set; }
		public int obj_id { get; set; }
		public int obj_value { get; set; }
	}
}
