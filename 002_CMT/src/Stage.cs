/// <summary>
/// サーバーのステージ状況(StageStatus.status)の値
/// </summary>
public static class Stage
{
	// 未クリア(プレイ結果なし)
	public const int STATUS_UNCLEAR = (int)AppDefine.StagePlayStatus.None;
	/// <summary>
	/// Value that StageStatus.status holds once a play has cleared the stage, taken from
	/// AppDefine's play status.
	/// </summary>
	public const int STATUS_CLEARED = (int)AppDefine.StagePlayStatus.Cleared;
}
