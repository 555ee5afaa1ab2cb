/// <summary>
/// チュートリアル更新API　リクエストパラメータ検証
/// </summary>
public class TutorialGuideUpdateRequestParam : RequestPack
{
	/// <summary>
	/// Tutorial id, step and whether tutorial mode has ended.
	/// </summary>
	public int tutorial_id { get; set; }				// チュートリアルID
	public int step { get; set; }						// ステップ
	public bool tutorial_check_flag { get; set; }		// チュートリアルモードを終了したかフラグ
}
