/// <summary>
/// ユーザー通知情報
/// </summary>
public class UserNews
{
    /// <summary>
    /// ID
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// タイトル
    /// </summary>
    public string title { get; set; }

    /// <summary>
    /// メッセージ
    /// </summary>
    public string message { get; set; }
}
