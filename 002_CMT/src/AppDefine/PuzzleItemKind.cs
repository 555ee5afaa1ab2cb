// 不足していた定義: ショップ側のパズルアイテム種別。PuzzleItemButton は ItemInfo.PuzzleItemIndex + 1 を変換するので Wand が 1。
namespace AppDefine
{
	public enum PuzzleItemKind
	{
		Wand	= 1,
	}
}
