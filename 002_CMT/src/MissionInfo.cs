/// <summary>
/// Entity mission.
/// </summary>
public class MissionInfo : OutputAll
{
	/// <summary>
	/// ミッション情報
	/// </summary>
	public int		id { get; set; }
	
	/// <summary>
	/// ミッションのカテゴリ
	/// </summary>
	public int		category { get; set; }
	
	/// <summary>
	/// ミッションのテキスト
	/// </summary>
	public string	text { get; set; }
	
	/// <summary>
	/// ミッションクリア状態フラグ
	/// </summary>
	public int		state { get; set; }
	
	/// <summary>
	/// キー
	/// </summary>
	public int		key1 { get; set; }
	
	/// <summary>
	/// 条件1
	/// </summary>
	public int		check_1 { get; set; }
	
	/// <summary>
	/// 条件2
	/// </summary>
	public int		check_2 { get; set; }
	
	/// <summary>
	/// 条件3
	/// </summary>
	public int		check_3 { get; set; }
	
	/// <summary>
	/// 条件4
	/// </summary>
	public int		check_4 { get; set; }
	
	/// <summary>
	/// 報酬種別
	/// </summary>
	public int		obj_kind { get; set; }
	
	/// <summary>
	/// 報酬ID
	/// </summary>
	public int		obj_id { get; set; }
	
	/// <summary>
	/// 報酬獲得量
	/// </summary>
	public int		obj_value { get; set; }

	/// <summary>
	/// クリアしたidを取得
	/// </summary>
	/// <value>The clear identifier.</value>
	public int		clear_id { get; set; }

	/// <summary>
	/// 完了日
	/// </summary>
	public string	reward_date { get; set; }

	/// <summary>
	/// 終了日
	/// </summary>
	public string	to_date { get; set; }

	/// <summary>
	/// new表示中かどうか
	/// </summary>
	/// <value><c>true</c> if this instance is new flag; otherwise, <c>false</c>.</value>
	public bool		new_flag { get; set; }
	
	/// <summary>
	/// GetTerget用 ターゲットシーンID
	/// </summary>
	public int		terget_scene_id { get; set; }

	/// <summary>
	/// GetTerget用 クリアしたらメニュー常設表示フラグ
	/// </summary>
	/// <value><c>true</c> if this instance is term display flag; otherwise, <c>false</c>.</value>
	public bool		term_display_flag { get; set; }
}
