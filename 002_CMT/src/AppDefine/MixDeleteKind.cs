// 不足していた定義: ミックス消しの種類。PuzzlePlayLogInfo は (int)種別 - 1 で 6 枠の配列を引く (NONE は記録しない)。
namespace AppDefine
{
	public enum MixDeleteKind
	{
		NONE		= 0,
		LinexLine	= 1,
		LinexArea	= 2,
		LinexColor	= 3,
		AreaxArea	= 4,
		AreaxColor	= 5,
		ColorxColor	= 6,
	}
}
