// イベントスコアのお手伝い.
public class EventScore {
	/// <summary>
	/// Holds one event's id together with its high and total score values.
	/// </summary>
	public int event_id { get; set; }
	public int high_score { get; set; }
	public int total_score { get; set; }
}
