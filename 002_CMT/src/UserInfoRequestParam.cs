/// <summary>
/// Request type for user info that adds no fields, so it sends only what RequestPack provides.
/// </summary>
public class UserInfoRequestParam : RequestPack
{
	/// <summary>
	/// コンストラクタです。
	/// </summary>
	public UserInfoRequestParam()
	{
	}
}
