/// <summary>
/// チュートリアル　リクエストパラメータ検証
/// </summary>
public class UserTutorialRequestParam : RequestPack
{
	public int      step { get; set; }					// チュートリアルステップ
	public string   platform_user_id { get; set; }		// プラットフォームID
	/// <summary>
	/// event_time holds Unix seconds.
	/// </summary>
	public int      event_time { get; set; }			// 日時ログ(1462255491)
}
