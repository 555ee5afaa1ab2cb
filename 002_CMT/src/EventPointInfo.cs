/// <summary>
/// Entity event point.
/// </summary>
public class EventPointInfo : OutputAll
{
	/// <summary>
	/// ゲームID
	/// </summary>
	public int game_id {
		get;
		set;
	}

	/// <summary>
	/// イベントポイント
	/// </summary>
	public int event_point{
		// Plain point record as sent. No totals are derived or checked here.
		get;
		set;
	}

	/// <summary>
	/// 累積ポイント（イベント）
	/// </summary>
	public int total_point{
		get;
		set;
	}

	/// <summary>
	/// 部屋全体の累積ポイント（イベント）
	/// </summary>
	public int group_point{
		get;
		set;
	}

	/// <summary>
	/// ステップ（パズル専用）
	/// </summary>
	public int step{
		get;
		set;
	}
}
