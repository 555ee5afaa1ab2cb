/// <summary>
/// USER情報 初期化 API　リクエストパラメータ検証
/// </summary>
public class UserInitRequestParam : RequestPack
{
	/// <summary>
	/// Character id chosen when the user is initialized.
	/// </summary>
	public int chara_id { get; set; }
}
