/*
 * Holds map route pattern records in a shared static table filled by SetMasterRecords. Each record
 * keeps its route as a comma-separated string. Route turns that string into a list of ints on
 * first read and caches it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;

/// <summary>
/// マップの移動情報
/// </summary>
public class MapRoutePatternMasterData
{
	#region define

	/// <summary>
	/// Cache for Route, built from route on first read and not rebuilt if route changes later.
	/// </summary>
	private List<int> routeList;

	#endregion
	
	#region public static variables
	
	static MasterDataTable m_Table = new MasterDataTable (MasterDataType.MapRoutePatternMasterData);
	
	#endregion
	
	#region public opeartor methods
	
	public MapRoutePatternMasterData() {}
	
	public MapRoutePatternMasterData( int mapId, int num, string route )
	{
		this.map_id = mapId;
		this.num = num;
		this.route = route;
	}
	
	#endregion
	
	#region public type methods
	
	/// <summary>
	/// マスターデータ一覧取得
	/// </summary>
	public static List<MapRoutePatternMasterData> DataList
	{
		get
		{
			return m_Table.DataList as List<MapRoutePatternMasterData>;
		}
	}
	
	/// <summary>
	/// 最大インデックス取得
	/// </summary>
	public static int DataMax
	{
		get
		{
			return m_Table.DataMax;
		}
	}
	
	/// <summary>
	/// マスターデータテーブルをセット
	/// </summary>
	public static void SetMasterRecords( IList data )
	{
		m_Table.SetMasterList(data.Cast<MapRoutePatternMasterData>().ToList());
	}
	
	public static MapRoutePatternMasterData GetMasterData(int routeId)
	{
		if (DataList == null)
		{
			return null;
		}
		
		// The argument is compared with Num. The first matching record is returned, or null if
		// none matches or the table is unset.
		return DataList.Find(t => t.Num == routeId);
	}
	
	#endregion
	
	#region propery
	
	#region map
	
	/// <summary>
	/// マップID
	/// </summary>
	public int map_id { get; set; }
	
	/// <summary>
	/// マップID(Property)
	/// </summary>
	public int MapId { get { return map_id; } }
	
	#endregion
	
	#region num
	
	/// <summary>
	/// 移動ルート
	/// </summary>
	public int num { get; set; }
	
	/// <summary>
	/// 移動ルート(Property)
	/// </summary>
	public int Num { get { return num; } }
	
	#endregion

	#region move_route
	
	/// <summary>
	/// 移動ルート
	/// </summary>
	public string route { get; set; }
	
	/// <summary>
	/// 移動ルート(Property)
	/// </summary>
	public List<int> Route
	{
		get
		{
			// Pieces that do not parse as int are skipped, so "4,,9" yields [4, 9].
			if (routeList == null)
			{
				this.routeList = new List<int>();
				var lids = route.Split(new string[] {","}, StringSplitOptions.None);
				for (int i = 0; i < lids.Length; ++i)
				{
					int idValue = 0;
					if (int.TryParse(lids[i], out idValue))
					{
						routeList.Add(idValue);
					}
				}
			}
			return routeList; 
		}
	}
	
	#endregion

	#endregion
}
