// イベントランキングお手伝い.
public class EventRankingList {
	public int user_id { get; set; }
	public string name { get; set; }
	public int chara_id { get; set; }
	public int total_point { get; set; }
	public int high_score { get; set; }
	public int total_score { get; set; }		// 累計スコア.
	public bool is_own { get; set; }

	private int _rank;
	/// <summary>
	/// OpRequestEventRankingListNear overwrites rank with each response entry's place key, then
	/// sorts the rows by it.
	/// </summary>
	public int rank {
		get {
			return _rank;
		}
		set {
			_rank = value;
		}
	}
}
