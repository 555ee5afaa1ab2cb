/**
 * 期間限定苦手解消フェス情報
 */
public class PuzzleScheduleWeekly
{
	/// <summary>
	/// Format used by GetEndDate; the text after the time is printed literally.
	/// </summary>
	private const string END_DATE_FORMAT = "yyyy/MM/dd HH:mmまで";

	public class ScheduleInfo
	{
		/** カテゴリ */
		public int category { get; set; }

		/** 期間限定苦手解消フェス週次ID */
		public int week_id { get; set; }

		/** 期間限定苦手解消フェス週次開始時間 */
		public string from_date { get; set; }

		/** 期間限定苦手解消フェス週次終了時間 */
		public string to_date { get; set; }

		/** サーバー稼働スケジュール */
		public bool is_enabled { get; set; }
	}

	/** 本週情報 */
	public ScheduleInfo current { get; set; }

	/** 来週予告 */
	public ScheduleInfo next { get; set; }

	/// <summary>
	/// Reads only current, so next has no effect on activity.
	/// </summary>
	public bool IsActive
	{
		get { return this.current.is_enabled; }
	}

	public bool IsResult
	{
		get { return false; }
	}

	/// <summary>
	/// Parses current.to_date through DateUtils and formats it with END_DATE_FORMAT; GetDaysLeft
	/// returns the DateUtils day count for the same date as a string.
	/// </summary>
	public string GetEndDate()
	{
		return DateUtils.GetDateTimeFromString(current.to_date).ToString(END_DATE_FORMAT);
	}

	public string GetDaysLeft()
	{
		return DateUtils.GetDaysLeft(current.to_date).ToString();
	}
}
