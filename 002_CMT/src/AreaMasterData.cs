using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// AreaMasterData.
/// </summary>
public class AreaMasterData
{
	/// <summary>
	/// The m_ table.
	/// master data table.
	/// </summary>
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.AreaMasterData);

	/// <summary>
	/// Initializes a new instance of the <see cref="AreaMasterData"/> class.
	/// </summary>
	public AreaMasterData()
	{}

	/// <summary>
	/// Gets the data list.
	/// </summary>
	/// <value>The data list.</value>
	public static List<AreaMasterData> DataList
	{
		get { return m_Table.DataList as List<AreaMasterData>; }
	}

	/// <summary>
	/// Gets the length of the data.
	/// </summary>
	/// <value>The length of the data.</value>
	public static int DataMax
	{
		get { return m_Table.DataMax; }
	}

	/// <summary>
	/// Sets the master records.
	/// </summary>
	public static void SetMasterRecords(System.Collections.IList data)
	{
		// Replaces the whole table with the new records.
		m_Table.SetMasterList(data.Cast<AreaMasterData>().ToList());
	}

	/// <summary>
	/// Gets the data.
	/// </summary>
	/// <returns>The data.</returns>
	/// <param name="worldId">World identifier.</param>
	/// <param name="areaId">エリアID.</param>
	public static AreaMasterData GetData(int worldId, int areaId)
	{
		// Areas are keyed by world and area together; when no pair matches this returns null,
		// because the element type is a class.
		return DataList.FirstOrDefault(x => x.world_id == worldId && x.area_id == areaId);
	}
	
	//-----------------------------------------------------
	// API
	//-----------------------------------------------------

	public int world_id{get;set;}
	/// <summary>
	/// ワールドID_NA
	/// </summary>
	public int WorldId
	{
		get { return world_id; }
	}
	
	//-----
	
	public int area_id{get;set;}
	/// <summary>
	/// エリアID
	/// </summary>
	public int AreaId
	{
		get { return area_id; }
	}	

	//-----
	
	public string name{get;set;}
	/// <summary>
	/// 名称
	/// </summary>
	public string Name
	{
		get { return name; }
	}

	//-----
	
	public string description{get;set;}
	/// <summary>
	/// 説明
	/// </summary>
	public string Description
	{
		get { return description; }
	}
}
