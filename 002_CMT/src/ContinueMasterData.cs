/*
 * Holds continue settings loaded from master data into one static table, looked up by id.
 * SetMasterRecords must run before DataList, DataMax or GetMasterData, because m_Table is only
 * created there. Lookups fall back to a default record with id 0.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// コンティニューマスター.
/// </summary>
public struct ContinueMasterData
{
	/// <summary>
	/// The m_ table.
	/// </summary>
	private static MasterDataTable m_Table;
	
	public static List<ContinueMasterData> DataList
	{
		get { return m_Table.DataList as List<ContinueMasterData>; }
	}

	public static int DataMax
	{
		get { return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table = new MasterDataTable(MasterDataType.ContinueMasterData);
		m_Table.SetMasterList( data.Cast<ContinueMasterData>().ToList());
	}

	/// <summary>
	/// Scans linearly for the first DataId match. An id of 0 or less, or no match, returns a new
	/// record with id 0.
	/// </summary>
	public static ContinueMasterData GetMasterData(int id)
	{
		List<ContinueMasterData> tbl = ContinueMasterData.DataList;
		if(tbl != null && id > 0)
		{
			for(int i = 0, max = tbl.Count; i < max; ++i){
				if(tbl[i].DataId == id)
					return tbl[i];
				
			}
		}
		
		return new ContinueMasterData{ id = 0 };
    }

    public int DataId { get { return id; } }

    /// <summary>
    /// The required amount is read from obj_value.
    /// </summary>
    public int NeedNum { get { return obj_value; } }

    public int id { get; set; }

    public int number { get; set; }

    public int obj_id { get; set; }

    public int obj_kind { get; set; }

    public int obj_value { get; set; }

    public int recovery_turn_value { get; set; }

    public int recovery_bomb_value { get; set; }
}
