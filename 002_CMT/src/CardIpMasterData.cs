using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// CardIpMasterData.
/// </summary>
public struct CardIpMasterData
{
    /// <summary>
    /// Display name used for an IP id that is not in the table.
    /// </summary>
    const string IP_NAME_UNKNOWN = "???";
	/// <summary>
	/// The m_ table.
	/// master data table.
	/// </summary>
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.CardIpMasterData);

	public CardIpMasterData(int ipId, string ipName) : this()
	{
	    this.ip_id = ipId;
	    this.ip_name = ipName;
	}
	

	/// <summary>
	/// Gets the data list.
	/// </summary>
	/// <value>The data list.</value>
	public static List<CardIpMasterData> CardIpMasterDataList
	{
		get { return m_Table.DataList as List<CardIpMasterData>; }
	}
	
	
	

	/// <summary>
	/// Validate Ip data is exist.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="ipId">Ip identifier.</param>
	public static bool IsExist(int ipId)
	{
	    // Ids of 0 or less, or an unloaded table, count as missing.
	    List<CardIpMasterData> tbl = CardIpMasterDataList;
	    if(tbl != null && ipId > 0)
	    {
	        int index = tbl.FindIndex(t=>t.IPId == ipId);
	        return index >= 0;
	    }
	    return false;
	}

	/// <summary>
	/// Sets the master records.
	/// </summary>
	public static void SetMasterRecords(IList data)
	{
	    m_Table.SetMasterList(data.Cast<CardIpMasterData>().ToList());
	}
	
	/// <summary>
	/// Never fails: an unknown id gets an entry that keeps the requested id and uses the
	/// placeholder name.
	/// </summary>
	public static CardIpMasterData GetIpData(int ipId)
	{
		if(IsExist(ipId))
		{
			return CardIpMasterDataList.Find( t=>t.IPId == ipId);
	    }
	    
	    var temp = new CardIpMasterData(ipId, IP_NAME_UNKNOWN);
	    return temp;
	}

	public int ip_id{get;set;}
	public int IPId
	{
		get { return ip_id; }
	}

	public string ip_name{get;set;}
	public string IPName
	{
		get { return ip_name; }
	}
}
