using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アイテム使用API リクエストパラメータ検証
/// </summary>
public class ItemUseRequestParam : RequestPack
{
	public int item_id { get; set; }	// 使ったアイテム (PuzzleItem の値)
	public int num { get; set; }		// 使った個数

	/// <summary>
	/// リクエストパラメータ作成
	/// </summary>
	public static IDictionary CreateRequestParam(int itemKind, int num)
	{
		Dictionary<string, object> request = ApiDataManager.RequestParam();
		request["item_id"] = itemKind;
		request["num"] = num;
		return request;
	}
}
