/// <summary>
/// プロフィール情報取得API　リクエストパラメータ検証
/// </summary>
public class UserProfileRequestParam : RequestPack
{
	/// <summary>
	/// Id of the user whose profile is fetched.
	/// </summary>
	public int user_id { get; set; }
}
