/*
 * Stores text records in a static MasterDataTable and finds them by id or key with a linear search
 * that returns the first match.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TextMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.TextMasterData);

	public static List<TextMasterData> DataList{ get{ return (List<TextMasterData>)m_Table.DataList; } }
	public static int DataMax{ get{ return m_Table.DataMax; } }
	public static void SetMasterRecords(IList data)
	{
		// Every element must be a TextMasterData or the cast throws; an empty list leaves the
		// previous records in place.
		m_Table.SetMasterList(data.Cast<TextMasterData>().ToList());
	}
	public int id { get; set; }
	public int Id { get { return id; } }
	public string key { get; set; }
	public string Key { get { return key; } }
	public string text { get; set; }
	public string Text { get { return text; } }
	
	public static TextMasterData GetMasterData(int id)
	{
		if (DataList == null) return null;
		return DataList.Find( t => t.Id == id );
	}

	public static string GetText(int id)
	{
		if (DataList == null) return string.Empty;
		TextMasterData m = DataList.Find( t => t.Id == id );
		// Unloaded data or an unknown id gives an empty string.
		return m != null ? m.Text : string.Empty;
	}

	public static string GetText(string key)
	{
		if (DataList == null) return string.Empty;
		// Keys are compared with ordinal, case-sensitive equality.
		TextMasterData m = DataList.Find( t => string.Equals(t.Key, key) );
		return m != null ? m.Text : string.Empty;
	}
}
