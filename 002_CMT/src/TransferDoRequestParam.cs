/// <summary>
/// 引継ぎ API　リクエストパラメータ検証
/// </summary>
public class TransferDoRequestParam : RequestPack
{
	/// <summary>
	/// Transfer type and person id used to take over an account.
	/// </summary>
	public int type { get; set; }
	public string person_id { get; set; }
}
