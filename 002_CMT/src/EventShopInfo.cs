using UnityEngine;

/// <summary>
/// Entity event shop
/// </summary>
public class EventShopInfo : OutputAll
{
	/// <summary>
	/// 終了日表示テキスト用フォーマット
	/// </summary>
	private const string END_DATE_FORMAT = "yyyy/MM/dd HH:mm まで";

	//========================================
	/// <summary>
	/// .
	/// </summary>
	public int id {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
	public int type {
		get;
		set;
	}

	/// <summary>
	/// .
	/// </summary>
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
	/// イベントの実施中判定用のプロパティ
	/// </summary>
	/// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
	public bool IsActive {
		get {
			// Uses the same window rule as EventInfo.IsActive. ActiveEventInfo.IsEventOpen checks
			// this, so an event stays open while only its shop runs.
			return DateUtils.IsValidDate(this.from_date, this.to_date);
		}
	}

	//========================================

	/// <summary>
	/// 表示するテキストの成形（終了日取得）
	/// </summary>
	/// <returns>The end date.</returns>
	public string GetEndDate()
	{
		// Same output format as EventInfo.GetEndDate().
		return DateUtils.GetDateTimeFromString(this.to_date).ToString(END_DATE_FORMAT);
	}
}
