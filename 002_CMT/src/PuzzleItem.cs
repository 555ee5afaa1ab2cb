// 不足していた定義: パズルアイテム (ユーザーアイテムの obj_id)。10001〜10003 (ThumbnailLoader・ItemShopView)、並びは ItemInfo.PuzzleItemIndex。
public enum PuzzleItem
{
	None			= 0,
	MagicalRod		= 10001,
	MagicalShovel	= 10002,
	SkillMax		= 10003,
}
