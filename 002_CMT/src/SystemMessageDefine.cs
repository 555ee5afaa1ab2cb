/// <summary>
/// システム系メッセージリソーステーブル
/// </summary>
public class SystemMessageDefine
{
	/// <summary>
	/// 通信エラー
	/// </summary>
	public const string NETWORK_ERROR = "通信エラー";

	/// <summary>
	/// ネットワーク切断
	/// </summary>
	public const string NETWORK_CANT_REACH = "サーバーとの通信が切れました";
}
