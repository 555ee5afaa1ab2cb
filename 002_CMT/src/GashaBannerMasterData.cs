/*
 * Gacha banner rows are kept in a shared static MasterDataTable. SetMasterRecords casts each
 * incoming element to this struct and stores the resulting list. DataList casts the table's list
 * back to the typed list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public struct GashaBannerMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.GashaBannerMasterData);
	
	// =========================================
	// Properties.
	
	public GashaBannerMasterData(
		int groupId,			// ガシャ種類ID
		int num,				// バナー順序
		int icon,				// アイコン
		string image,			// バナー画像
		string fromDate,		// パーティ存在開始日時
		string toDate			// パーティ存在終了日時
		) : this()
	{
		// The constructor chains to this(), which zero-initialises the struct first. A struct
		// constructor needs that before it may call the auto-property setters.
		this.group_id = groupId;
		this.num = num;
		this.icon = icon;
		this.image = image;
		this.from_date = fromDate;
		this.to_date = toDate;
	}

	public int group_id { get; set; }	// ガシャ種類ID
	public int num { get; set; }	// バナー順序
	public int icon { get; set; }	// アイコン
	public string image { get; set; }	// バナー画像
	public string from_date { get; set; }	// パーティ存在開始日時
	public string to_date { get; set; }	// パーティ存在終了日時

	// getter.
	public static List<GashaBannerMasterData> DataList
	{
		get
		{
			// The cast assumes the table holds a List of this struct, as SetMasterRecords stores.
			// Any other list type throws InvalidCastException.
			return (List<GashaBannerMasterData>)m_Table.DataList;
		}
	}

	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		// Cast fails on the first element that is not a GashaBannerMasterData.
		m_Table.SetMasterList(data.Cast<GashaBannerMasterData>().ToList());
	}
}
