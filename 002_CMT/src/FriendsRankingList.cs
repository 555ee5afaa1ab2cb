/*
 * Data holders for ranking results: a full list with a separate entry in my, and a rank paired
 * with presents.
 */
using System.Collections.Generic;

public class PecosRankingListInfo {

	public List<PecosRankingInfo> all{ get; set; }
	public PecosRankingInfo my{ get; set; }
}

public class PecosRankingInfo {

	public int rank { get; set; }
	public string name { get; set; }
	public int score { get; set; }
	public int chara_id { get; set; }
}

public class FriendRankingCompensation
{
	public List<PresentInfo> list { get; set; }
	public int rank { get; set; }
}
