/// <summary>
/// ユーザーチュートリアル情報
/// </summary>
public class TutorialGuide
{
    /// <summary>
    /// チュートリアルID
    /// </summary>
    public int tutorial_id { get; set; }

    /// <summary>
    /// チュートリアル確認フラグ
    /// </summary>
    public bool tutorial_check_flag { get; set; }

    /// <summary>
    /// ステップ
    /// </summary>
    public int step { get; set; }
}
