/// <summary>
/// スケジュールウィークリー API リクエストパラメータ検証
/// </summary>
public class PuzzleScheduleWeeklyRequestParam : RequestPack
{
	/// <summary>
	/// Schedule category sent to the weekly schedule API.
	/// </summary>
	public int category { get; set; }
}
