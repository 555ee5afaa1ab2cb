/// <summary>
/// 誕生日共通選択API リクエストパラメータ検証
/// </summary>
public class UserBirthdayUpdateRequestParam : RequestPack
{
	/// <summary>
	/// Birthday as separate year, month and day numbers.
	/// </summary>
	public int year { get; set; }	// 年
	public int month { get; set; }	// 月
	public int day { get; set; }	// 日
}
