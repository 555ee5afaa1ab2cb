/// <summary>
/// USER情報 SN連携 削除 API リクエストパラメータ検証
/// </summary>
public class SnsRemoveRequestParam : RequestPack
{
	/// <summary>
	/// Link type whose SNS link is removed.
	/// </summary>
	public int type { get; set; }
}
