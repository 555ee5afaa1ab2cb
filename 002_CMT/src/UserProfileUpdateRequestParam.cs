/// <summary>
/// プロフィール情報更新API　リクエストパラメータ検証
/// </summary>
public class UserProfileUpdateRequestParam : RequestPack
{
	/// <summary>
	/// name_type 1 means the value is the player name.
	/// </summary>
	public int name_type  { get; set; }	// 1:プレイヤー名
	public string name_value { get; set; }

	public int pinbatch_id { get; set; }		// ピンバッジID
	public int pinbatch_level { get; set; }		// ピンバッジレベル
}
