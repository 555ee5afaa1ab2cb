// 不足していた定義: クライアントの種別からサーバーの番号・表示テキストへの変換。
// パズルアイテムの種別は ItemInfo.PuzzleItemIndex + 1 (杖 1, 2, スキル MAX 3) で、サーバーの obj_id (PuzzleItem 10001〜) と同じ並び。
// 店の表示では 10001 がスコップ、10002 がピッケル (ItemShopView)。
public static class ClientServerEnumConversion
{
	public static ClientServerEnumBinder Convert(AppDefine.PuzzleItemKind kind)
	{
		int id = (int)PuzzleItem.MagicalRod + ((int)kind - (int)AppDefine.PuzzleItemKind.Wand);
		if (!System.Enum.IsDefined(typeof(PuzzleItem), id))
		{
			id = (int)PuzzleItem.None;
		}
		return new ClientServerEnumBinder(ObjKind.Item, id);
	}

	public static SystemTextManager.Keywords ConvertPuzzleItemToKeywords(PuzzleItem item)
	{
		switch (item)
		{
			case PuzzleItem.MagicalRod:		return SystemTextManager.Keywords.shovel_shop_text;
			case PuzzleItem.MagicalShovel:	return SystemTextManager.Keywords.pickel_shop_text;
			case PuzzleItem.SkillMax:		return SystemTextManager.Keywords.skillmax;
			default:						return SystemTextManager.Keywords.item;
		}
	}
}
