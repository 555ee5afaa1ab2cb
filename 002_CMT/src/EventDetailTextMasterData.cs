/*
 * Holds event detail texts keyed by event_id in a static table. SetMasterRecords creates the
 * table, so it must run before DataList, DataMax or GetMasterData. A new call replaces the whole
 * table. Lookups return the first matching event_id.
 */
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// イベント詳細テキストマスター.
/// </summary>
public class EventDetailTextMasterData
{
	/// <summary>
	/// The m_ table.
	/// マスターデータ管理
	/// </summary>
	private static MasterDataTable m_Table;

	public EventDetailTextMasterData(){}
	
	/// <summary>
	/// Gets the data list.
	/// </summary>
	/// <value>The data list.</value>
	public static List<EventDetailTextMasterData> DataList
	{
		get { return (List<EventDetailTextMasterData>)m_Table.DataList; }
	}
	
	public static int DataMax
	{
		get { return m_Table.DataMax; }
	}

	/// <summary>
	/// マスターデータ格納
	/// </summary>
	/// <param name="data">Data.</param>
	public static void SetMasterRecords(IList data)
	{
		m_Table = new MasterDataTable(MasterDataType.EventDetailTextMasterData);
		m_Table.SetMasterList(data.Cast<EventDetailTextMasterData>().ToList());
	}

	/// <summary>
	/// Ids of 0 or less skip the scan. When nothing matches, the fallback record has event_id 0 and
	/// empty strings, never null, in all three text fields.
	/// </summary>
	public static EventDetailTextMasterData GetMasterData(int id)
	{
		List<EventDetailTextMasterData> tbl = DataList;
		if(tbl != null && id > 0)
		{
			for(int i = 0, max = tbl.Count; i < max; ++i)
			{
				if(tbl[i].event_id == id)
				{
					return tbl[i];
				}
			}
		}
		return new EventDetailTextMasterData{ event_id = 0, detail = string.Empty, short_detail = string.Empty, short_detail_rnd = string.Empty };
    }

    //-----------------------------------------------------
	// API
	//-----------------------------------------------------
	
	public int event_id{get;set;}

	//-----
	
	public string detail{get;set;}

	public string short_detail{get;set;}

	public string short_detail_rnd{get;set;}
}
