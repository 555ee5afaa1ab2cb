/// <summary>
/// Entity gasha list.
/// </summary>
public class GashaList
{
	/// <summary>
	/// .
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int group_id { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int event_id { get; set; }

	/// <summary>
	/// pickup is an int, unlike enabled, which is a bool. IsSingle is true only when num is exactly
	/// 1. A max_step of 0 means no steps are set.
	/// </summary>
	public int pickup { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public bool enabled { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int type { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int payment_id { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int payment_num { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int sub_payment_id { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int sub_payment_num { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int num { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int limit { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int rate_group_id { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public string name { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public string description { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public string from_date { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public string to_date { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int reset_type { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int step { get; set; }

	/// <summary>
	/// ガチャステップの最大値(0が未設定。1以上がステップ有り）
	/// </summary>
	public int max_step { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int flag_first { get; set; }

	/// <summary>
	/// プレゼント募集情報ID
	/// </summary>
	public int appeal_id { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public int frame_color { get; set; }

	/// <summary>
	/// .
	/// </summary>
	public bool IsSingle { get { return num == 1; } }
}
