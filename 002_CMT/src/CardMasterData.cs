using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// カードMasterData.
/// </summary>
public struct CardMasterData
{
	/// <summary>
	/// The m_ table.
	/// master data table.
	/// </summary>
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.CardMasterData);

	/// <summary>
	/// Gets the data list.
	/// </summary>
	/// <value>The data list.</value>
	public static List<CardMasterData> CardMasterDataList
	{
		get { return m_Table.DataList as List<CardMasterData>; }
	}
	
	/// <summary>
	/// Gets the length of the data.
	/// </summary>
	/// <value>The length of the data.</value>
	public static int CardMasterMax
	{
		get { return m_Table.DataMax; }
	}

	/// <summary>
	/// Sets the master records.
	/// </summary>
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<CardMasterData>().ToList());
	}

	/// <summary>
	/// Missing or non-positive ids give a default struct whose card_id is -1, so callers test for a
	/// negative id and not for null.
	/// </summary>
	public static CardMasterData GetMasterData(int cardId)
	{
		List<CardMasterData> tbl = CardMasterDataList;
		if(tbl != null && cardId > 0)
		{
			for(int i = 0, max = tbl.Count; i < max; ++i){
				if(tbl[i].card_id == cardId)
					return tbl[i];
		    }
		}
		
		return new CardMasterData{ card_id = -1 };
    }

    /// <summary>
    /// Throws when the table is not loaded, since tbl is not checked for null.
    /// </summary>
    public static List<CardMasterData> GetMasterDataByIpId(int ipId)
    {
	    var tbl = CardMasterDataList;
	    return tbl.FindAll(t=>t.IpId == ipId);
    }
	
	public int card_id{get;set;}
	/// <summary>
	/// カードID
	/// </summary>
	public int CardId
	{
		get { return card_id; }
	}
	
	//-----
	
	public string chara_name{get;set;}
	/// <summary>
	/// カード名
	/// </summary>
	public string CharaName
	{
		get { return chara_name; }
	}
	
	//-----
	
	public int rare{get;set;}
	/// <summary>
	/// レアリティ
	/// </summary>
	public int Rare
	{
		get { return rare; }
	}
	
	public int ip_id{get;set;}
	/// <summary>
	/// IP Id
	/// </summary>
	public int IpId
	{
		get { return ip_id; }
	}

	
	//-----
	
	public int skill_id{get;set;}
	/// <summary>
	/// スキルグループID
	/// </summary>
	public int SkillId
	{
		get { return skill_id; }
	}
	
	
	/// <summary>
	/// Looks the skill up on every call; the result is not cached.
	/// </summary>
	public SkillMasterData GetSkillMasterData()
	{
		return SkillMasterData.GetMasterData(skill_id);
	}	
}
