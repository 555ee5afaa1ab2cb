/*
 * Holds castle records keyed by world id in a static master table. GetMasterData scans for the
 * first matching world id and returns a blank record with world_id 0 when the id is not positive,
 * the table is unset or nothing matches. Unlike the area record, the constructor stores the
 * animation list as given, even when it is null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapCastleMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
	(
		MasterDataType.MapCastleMasterData
	);

	public MapCastleMasterData(){}
	
	public MapCastleMasterData
	(
		int worldId,
		List<MapAnimInfo> mapobjects
	)
	{
		world_id = worldId;
		this.mapobjects = mapobjects;
	}
	public static List<MapCastleMasterData> DataList
	{
		get
		{
			return (List<MapCastleMasterData>)m_Table.DataList;
		}
	}
	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}
	
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<MapCastleMasterData>().ToList());
	}
		public static MapCastleMasterData GetMasterData(int worldId)
	{
		var list = DataList;
		if (list != null)
		{
			// A world id of zero or less never matches, so the caller gets the blank record.
			if (worldId > 0)
			{
				for (int i = 0, max = list.Count; i < max; i++)
				{
					if (list[i].world_id == worldId)
					{
						return list[i];
					}
				}
			}
		}
		// Callers can detect a miss by world_id being 0, because a record is returned rather than
		// null.
		return new MapCastleMasterData()
		{
			world_id = 0,
		};
	}
	public int world_id
	{
		get;
		set;
	}
	public int WorldId { get { return world_id; } }
	public List<string> mapobjnames
	{
		get;
		set;
	}
	public List<string> MapObjNames { get { return mapobjnames; } }
	public List<MapAnimInfo> mapobjects
	{
		get;
		set;
	}
	public List<MapAnimInfo> MapObjects { get { return mapobjects; } }
}
