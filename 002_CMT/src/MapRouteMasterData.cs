/*
 * Holds map movement-route records, one per instance, in a shared static table. SetMasterRecords
 * fills the table from a loaded list, and DataList, DataMax and GetMasterData then read from it.
 * Each record keeps its raw columns as strings. Each string becomes a list on first read:
 * move_route into route ids and action into ActionRate entries. The result is cached in a private
 * field.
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
public class MapRouteMasterData
{
	#region define

	/// <summary>
	/// Cache for MoveRoute. It is filled on first read and is not rebuilt if move_route changes
	/// afterwards.
	/// </summary>
	private List<int> moveRouteList = null;
	/// <summary>
	/// Cache for ActionList, built once from action by CreateActionRateFromJson.
	/// </summary>
	private List<ActionRate> actionList = null;
	
	#endregion
	
	#region public static variables

	static MasterDataTable m_Table = new MasterDataTable (MasterDataType.MapRouteMasterData);

	#endregion
	
	#region public opeartor methods

	public MapRouteMasterData() {}
	
	public MapRouteMasterData( int mapId, int routeId, string moveRoute, int characterPriority, string action )
	{
		this.map_id = mapId;
		this.route_id = routeId;
		this.move_route = moveRoute;
		this.character_priority = characterPriority;
		this.action = action;
	}

	#endregion

	#region public type methods

	/// <summary>
	/// マスターデータ一覧取得
	/// </summary>
	public static List<MapRouteMasterData> DataList
	{
		get
		{
			return m_Table.DataList as List<MapRouteMasterData>;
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
		m_Table.SetMasterList(data.Cast<MapRouteMasterData>().ToList());
	}

	public static MapRouteMasterData GetMasterData(int routeId)
	{
		// Returns the first record whose RouteId matches. It returns null when nothing matches or
		// when the table has not been set.
		if (DataList == null)
		{
			return null;
		}

		return DataList.Find(t => t.RouteId == routeId);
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

	#region route_id

	/// <summary>
	/// 移動ルート
	/// </summary>
	public int route_id { get; set; }
	
	/// <summary>
	/// 移動ルート(Property)
	/// </summary>
	public int RouteId { get { return route_id; } }

	#endregion

	#region move_route

	/// <summary>
	/// 移動ルート
	/// </summary>
	public string move_route { get; set; }
	
	/// <summary>
	/// 移動ルート(Property)
	/// </summary>
	public List<int> MoveRoute
	{
		get
		{
			// Example: "3,7,,x,12" splits into five pieces. The empty piece and "x" fail TryParse
			// and are dropped, giving [3, 7, 12].
			if (moveRouteList == null)
			{
				this.moveRouteList = new List<int>();
				var lids = move_route.Split(new string[] {","}, StringSplitOptions.None);
				for (int i = 0; i < lids.Length; ++i)
				{
					int idValue = 0;
					if (int.TryParse(lids[i], out idValue))
					{
						moveRouteList.Add(idValue);
					}
				}
			}
			return moveRouteList; 
		}
	}

	#endregion

	#region character_priority

	/// <summary>
	/// 町娘優先度
	/// </summary>
	public int character_priority { get; set; }
	
	/// <summary>
	/// 町娘出現率(Property)
	/// </summary>
	public int CharacterPriority { get { return character_priority; } }

	#endregion
	
	#region action

	/// <summary>
	/// アクションリスト
	/// </summary>
	public string action{ get; set; }
	
	/// <summary>
	/// アクションリスト(Property)
	/// </summary>
	public string ActionStr{ get { return action; } }
	
	public List<ActionRate> ActionList
	{
		get
		{
			if (actionList == null)
			{
				actionList = CreateActionRateFromJson();
			}

			return actionList;
		}
	}
	#endregion
	#endregion

	#region private method
	/// <summary>
	/// Reads action as a JSON object that maps action id to rate. For example, {"2":30,"5":70}
	/// gives the entries (2,30) and (5,70). If a key is not an integer, action_id is left
	/// unassigned, but the entry is still added.
	/// </summary>
	private List<ActionRate> CreateActionRateFromJson()
	{
		List<ActionRate> result = new List<ActionRate>();
		Dictionary<string, object> lDictOrig = MiniJSON.Json.Deserialize<Dictionary<string, System.Object>>(ActionStr);
		foreach(var pair in lDictOrig)
		{
			ActionRate actionRate = new ActionRate();
			int actionId = 0;
			if (int.TryParse(pair.Key, out actionId))
			{
				actionRate.action_id = actionId;
			}
			// MiniJSON yields whole numbers as Int64, so this accepts integer rates. A decimal
			// rate arrives as a double, and rate is left unassigned.
			if (pair.Value is Int64)
			{
				actionRate.rate = (int)(Int64)pair.Value;
			}
			result.Add(actionRate);
		}
		return result;
	}
	#endregion
}
