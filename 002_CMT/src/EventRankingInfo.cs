/// <summary>
/// Entity event ranking.
/// </summary>
public class EventRankingInfo : OutputAll
{
	public enum Category
	{
		None = 0,
		TotalPoint = 1,
		HighScore = 2,
	};

	// API解釈用
	public enum State
	{
		/// <summary>
		/// These numbers are how the API reports ranking_state.
		/// </summary>
		Exec = 0,
		End = 1,
		NoStart = 2,
	};

	public int event_id {
		get;
		set;
	}

	public int schedule_id {
		get;
		set;
	}

	public int category {
		get;
		set;
	}

	public string name {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string from_date {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public string to_date {
		get;
		set;
	}

	/// <summary>
	/// 状態（実施中・終了・未実施）
	/// </summary>
	public int ranking_state {
		get;
		set;
	}

	/// <summary>
	/// ランキングの実施中判定用のプロパティ
	/// </summary>
	/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
	public bool IsActive {
		get {
			// Checks the date window only; ranking_state is not consulted here.
			return DateUtils.IsValidDate(this.from_date, this.to_date);
		}
	}
}
