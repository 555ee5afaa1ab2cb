/// <summary>
/// PopupWindowManager.PopWindow(int) に渡すポップ数
/// </summary>
public static class POP_CONTROL_ID
{
	/// <summary>今のポップアップを1枚閉じて、下のウィンドウを戻す</summary>
	public const int POPUP_WINDOW = 1;
}
