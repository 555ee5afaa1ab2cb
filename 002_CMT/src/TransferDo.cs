/// <summary>
/// ユーザー情報引き継ぎ
/// </summary>
public class TransferDo
{
    /// <summary>
    /// ユーザID
    /// </summary>
    public string user_id { get; set; }

    /// <summary>
    /// 暗号化ユーザーID
    /// </summary>
    public string crypted_user_id { get; set; }
}
