/*
 * Holds map configuration as a single-row master table. GetMasterData returns the first row, or
 * null when the table is unset or empty. The row's values are set through its properties, since
 * there is no constructor that takes arguments.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class MapConfigMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable
	(
		MasterDataType.MapConfigMasterData
	);

	public MapConfigMasterData(){}
	
	public static List<MapConfigMasterData> DataList
	{
		get
		{
			return (List<MapConfigMasterData>)m_Table.DataList;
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
		m_Table.SetMasterList(data.Cast<MapConfigMasterData>().ToList());
	}
	public static MapConfigMasterData GetMasterData()
	{
		var list = DataList;
		// Only row 0 is used; any further rows are ignored.
		if (list == null || list.Count <= 0)
		{
			return null;
		}
		return list[0];
	}
	/// <summary>
	/// Each snake_case property has a PascalCase getter that returns the same stored value.
	/// </summary>
	public int max_character_num
	{
		get;
		set;
	}
	public int MaxCharacterNum { get { return max_character_num; } }
	public int max_balloon_num
	{
		get;
		set;
	}
	public int MaxBalloonNum { get { return max_balloon_num; } }
	/// <summary>
	/// The times and speeds are returned as stored; this class applies no units or limits.
	/// </summary>
	public float balloon_active_time
	{
		get;
		set;
	}
	public float BalloonActiveTime { get { return balloon_active_time; } }
	public float balloon_interval_time
	{
		get;
		set;
	}
	public float BalloonIntervalTime { get { return balloon_interval_time; } }
	public float walk_speed
	{
		get;
		set;
	}
	public float WalkSpeed { get { return walk_speed; } }
	public float run_speed
	{
		get;
		set;
	}
	public float RunSpeed { get { return run_speed; } }
	public float stumble_timing
	{
		get;
		set;
	}
	public float StumbleTiming { get { return stumble_timing; } }
}
