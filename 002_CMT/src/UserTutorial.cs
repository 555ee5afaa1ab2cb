/// <summary>
/// ユーザーチュートリアル情報
/// </summary>
public class UserTutorial
{
    /// <summary>
    /// チュートリアルの項目切り分け番号
    /// </summary>
    public int step { get; set; }

}
