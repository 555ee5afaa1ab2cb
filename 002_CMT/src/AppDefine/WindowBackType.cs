// 不足していた定義: 旧版の名前。呼び出し側は PopupWindowManager.PopWindow(int) に渡すので int 定数 (PopupWindowManager.WindowBackType.Default と同値、今の窓だけ閉じる)。
namespace AppDefine
{
	public static class WindowBackType
	{
		public const int Default = (int)PopupWindowManager.WindowBackType.Default;
	}
}
