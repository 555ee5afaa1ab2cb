/**
 * 課金履歴情報
 */
public class PurchaseInfo
{
	public int type { get; set; }
	public int obj_kind { get; set; }
	public int obj_id { get; set; }
	public int obj_value { get; set; }
	public string date { get; set; }

	/// <summary>
	/// Maps obj_kind to a display name. Gem and heart use fixed system texts, a puzzle item looks
	/// up its item name by obj_id, and any other kind yields an empty string.
	/// </summary>
	public string GetName()
	{
		if(obj_kind == (int)ClientServerEnumData.PURCHASE_OBJ_KIND.GEM)
		{
			return SystemTextManager.GetText(SystemTextManager.Keywords.gem);
		}
		else if(obj_kind == (int)ClientServerEnumData.PURCHASE_OBJ_KIND.HEART)
		{
			return SystemTextManager.GetText(SystemTextManager.Keywords.heart);
		}
		else if(obj_kind == (int)ClientServerEnumData.PURCHASE_OBJ_KIND.PUZZLE_ITEM)
		{
			return ObjectDataGetUtils.GetName(ObjKind.Item, obj_id);
		}

		return string.Empty;
	}

	/// <summary>
	/// Same branching as GetName but returns description text; for a puzzle item, obj_id is cast to
	/// PuzzleItem and converted to a text keyword.
	/// </summary>
	public string GetInfo()
	{
		if (this.obj_kind == (int)ClientServerEnumData.PURCHASE_OBJ_KIND.GEM)
		{
			return SystemTextManager.GetText(SystemTextManager.Keywords.gem_info);
		}
		else if (this.obj_kind == (int)ClientServerEnumData.PURCHASE_OBJ_KIND.HEART)
		{
			return SystemTextManager.GetText(SystemTextManager.Keywords.heart_info);
		}
		else if(this.obj_kind == (int)ClientServerEnumData.PURCHASE_OBJ_KIND.PUZZLE_ITEM)
		{
			SystemTextManager.Keywords keyword = ClientServerEnumConversion.ConvertPuzzleItemToKeywords((PuzzleItem)this.obj_id);
			return SystemTextManager.GetText(keyword);
		}

		return string.Empty;
	}
}
