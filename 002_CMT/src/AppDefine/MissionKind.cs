// 不足していた定義: ミッションのカテゴリ (サーバーの category)。MissionListWindow は 1〜3 を受け付け、(int)種別 で 4 枠の配列を引く。
namespace AppDefine
{
	public enum MissionKind
	{
		Daily	= 1,
		Weekly	= 2,
		Main	= 3,
		Max		= 4,
	}
}
