using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A struct, so lookups return copies and a miss cannot be null; id 0 marks not found.
/// </summary>
public struct ItemConfigMasterData
{
	/// <summary>
	/// Static table shared by all instances; loading again replaces its contents.
	/// </summary>
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.ItemConfigMasterData);
	
	// =========================================
	// Properties.
	
	public ItemConfigMasterData(
		int id,					// ID
		int type,				// 設定データタイプ.
		int enabled,			// 有効/無効.
		int effectValue_1,		// 機能パラメータ1.
		string name,			// 名称
		string description,		// 説明文
		int limit				// 表示限界値
		) : this()
	{
		this.id = id;
		this.type = type;
		this.enabled = enabled;
		this.effectValue_1 = effectValue_1;
		this.name = name;
		this.description = description;
		this.limit = limit;
	}

	/// <summary>
	/// ID.
	/// </summary>
	public int id { get; set; }
	/// <summary>
	/// ID.
	/// </summary>
	public int Id
	{
		get { return this.id; }
	}

	/// <summary>
	/// 設定データタイプ.
	/// </summary>
	public int type { get; set; }
	/// <summary>
	/// 設定データタイプ.
	/// </summary>
	public int Type
	{
		get { return this.type; }
	}

	/// <summary>
	/// 有効/無効.
	/// （0＝無効, 1＝有効）.
	/// </summary>
	public int enabled { get; set; }
	/// <summary>
	/// 有効/無効.
	/// （0＝無効, 1＝有効）.
	/// </summary>
	public int Enabled
	{
		get { return this.enabled; }
	}

	/// <summary>
	/// 機能パラメータ1.
	/// </summary>
	public int effectValue_1 { get; set; }
	/// <summary>
	/// 機能パラメータ1.
	/// </summary>
	public int EffectValue_1
	{
		get { return this.effectValue_1; }
	}

	/// <summary>
	/// 名称
	/// </summary>
	public string name { get; set; }
	/// <summary>
	/// 名称
	/// </summary>
	public string Name
	{
		get { return this.name; }
	}

	/// <summary>
	/// 説明文
	/// </summary>
	public string description { get; set; }
	/// <summary>
	/// 説明文
	/// </summary>
	public string Description
	{
		get { return this.description; }
	}

	
	/// <summary>
	/// 表示限界値.
	/// </summary>
	public int limit { get; set; }
	/// <summary>
	/// 表示限界値.
	/// </summary>
	public int Limit
	{
		get { return this.limit; }
	}

	
	// getter.
	public static List<ItemConfigMasterData> DataList
	{
		get
		{
			// Cast assumes the table holds the List given to SetMasterRecords; a struct list means
			// edits to elements need writing back.
			return (List<ItemConfigMasterData>)m_Table.DataList;
		}
	}
	public static int DataMax
	{
		// Value comes from the shared table, not from a count taken here.
		get { return m_Table.DataMax; }
	}

	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		// Cast throws if any element of data is not ItemConfigMasterData.
		m_Table.SetMasterList(data.Cast<ItemConfigMasterData>().ToList());
	}

	/// <summary>
	/// ItemID指定でItemConfigMasterDataを取得.
	/// </summary>
	public static ItemConfigMasterData GetMasterData(int id)
	{
		List<ItemConfigMasterData> list = DataList;
		
		// Ids of zero or less skip the search and fall to the default.
		if (list != null && id > 0)
		{
			for (int i = 0, max = list.Count; i < max; i++)
			{
				// Linear scan; the first row with a matching id wins over any later duplicate.
				if (list[i].id == id)
					return list[i];
			}
		}
		// Not-found result with id 0, and all other fields left at their defaults; callers test
		// id, not null.
		return new ItemConfigMasterData { id = 0 };
	}
}
