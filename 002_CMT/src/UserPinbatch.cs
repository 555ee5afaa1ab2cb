/// <summary>
/// ユーザ報酬情報
/// </summary>
public class UserPinbatch
{
    /// <summary>
    /// ID
    /// </summary>
    public int id { get; set; }

    /// <summary>
    /// ピンバッジレベル
    /// </summary>
    public int level { get; set; }

    /// <summary>
    /// NEWマーク有無
    /// </summary>
    public bool is_new { get; set; }

    /// <summary>
    /// 獲得ランク
    /// </summary>
    public int rank { get; set; }
}
