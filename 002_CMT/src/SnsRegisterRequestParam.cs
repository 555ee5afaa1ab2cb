/// <summary>
/// USER情報 SN連携 登録 API リクエストパラメータ検証
/// </summary>
public class SnsRegisterRequestParam : RequestPack
{
	/// <summary>
	/// Link type, with the SNS token, secret, expiry, person id and name to register.
	/// </summary>
	public int type { get; set; }
	public string access_token { get; set; }
	public string access_token_secret { get; set; }
	public string expire { get; set; }
	public string person_id { get; set; }
	public string name { get; set; }
}
