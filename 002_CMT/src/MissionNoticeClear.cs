/// <summary>
/// Entity missionNoticeClear
/// 
/// ミッションクリア通知
/// </summary>
public class MissionNoticeClear : OutputAll
{
	/// <summary>
	/// The identifier.
	/// </summary>
	public int		id { get; set; }

	/// <summary>
	/// The game identifier.
	/// </summary>
	public int		game_id { get; set; }

	/// <summary>
	/// The category.
	/// </summary>
	public int		category { get; set; }

	/// <summary>
	/// The text.
	/// </summary>
	public string	text { get; set; }

	/// <summary>
	/// The control identifier.
	/// </summary>
	public int control_id { get; set; }

	/// <summary>
	/// The check 1.
	/// </summary>
	public int check_1 { get; set; }

	/// <summary>
	/// The check 2.
	/// </summary>
	public int check_2 { get; set; }

	/// <summary>
	/// The check 3.
	/// </summary>
	public int check_3 { get; set; }

	/// <summary>
	/// The check 4.
	/// </summary>
	public int check_4 { get; set; }

	/// <summary>
	/// The target identifier.
	/// </summary>
	public int target_id { get; set; }

	/// <summary>
	/// The from date.
	/// </summary>
	public string from_date { get; set; }

	/// <summary>
	/// The to date.
	/// </summary>
	public string to_date { get; set; }

	/// <summary>
	/// The kind of the object.
	/// </summary>
	public int obj_kind { get; set; }

	/// <summary>
	/// The object identifier.
	/// </summary>
	public int obj_id { get; set; }

	/// <summary>
	/// The object value.
	/// </summary>
	public int obj_value { get; set; }

	/// <summary>
	/// The clear identifier.
	/// </summary>
	public int clear_id { get; set; }

	/// <summary>
	/// GetTerget用 クリアしたらメニュー常設表示フラグ
	/// </summary>
	/// <value><c>true</c> if this instance is term display flag; otherwise, <c>false</c>.</value>
	public bool		term_display_flag { get; set; }
}
