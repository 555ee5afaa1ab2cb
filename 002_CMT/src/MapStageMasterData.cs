using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using UnityEngine;

/// <summary>
/// マップオブジェクトの再生情報
/// 主にアニメーション
/// </summary>
public class MapAnimInfo
{
	/// <summary>
	/// Parameterless constructor for deserialization.
	/// </summary>
	public MapAnimInfo()
	{
	}

	/// <summary>
	/// anim_id defaults to 1 when only a name is given.
	/// </summary>
	public MapAnimInfo(string name, int animId=1)
	{
		this.name = name;
		this.anim_id = animId;
	}
	/// <summary>
	/// 名前
	/// </summary>
	public string name { get; set; }
	
	/// <summary>
	/// 名前
	/// </summary>
	public string Name { get { return name; } }
	
	/// <summary>
	/// アニメーションID
	/// </summary>
	public int anim_id { get; set; }
	
	/// <summary>
	/// アニメーションID
	/// </summary>
	public int AnimId { get { return anim_id; } }

	public override string ToString ()
	{
		return string.Format ("[Name={0}, AnimId={1}]", Name, AnimId);
	}
}

/// <summary>
/// キャラクターとその配置位置情報
/// </summary>
public class CharaPosInfo
{
	public CharaPosInfo()
	{
	}
	// キャラクター名
	public string chara_name { get; set; }
	// ワールド空間X座標
	public float world_pos_x {get; set; }
	// ワールド空間Y座標
	public float world_pos_y {get; set; }
}

/// <summary>
/// マップオブジェクト管理マスターデータ
/// </summary>
public class MapStageMasterData
{
	
	#region public static variables
	
	/// <summary>
	/// Shared by all instances; replaced as a whole by SetMasterRecords.
	/// </summary>
	static MasterDataTable m_Table = new MasterDataTable (MasterDataType.MapStageMasterData);
	
	#endregion
	
	#region public opeartor methods
	
	public MapStageMasterData() {}
	
	/// <summary>
	/// The mapobjnames lists passed here are not stored; only the MapAnimInfo lists and scalar
	/// fields are assigned.
	/// </summary>
	public MapStageMasterData(int worldId, int areaId, int serialAreaId, int stageId, float advDelay,
	                          List<string> mapobjnames, List<string> mapobjnamesDestroy, List<string> mapobjnames3sdestroy,
	                          List<string> mapobjnamesScenario, List<string> mapobjnamesScenarioDestroy,
	                          List<MapAnimInfo> mapobjects, List<MapAnimInfo> mapobjectsDestroy, List<MapAnimInfo> mapobjects3sdestroy,
	                          List<MapAnimInfo> mapobjectsScenario, List<MapAnimInfo> mapobjectsScenarioDestroy)
	{
		this.world_id = worldId;
		this.area_id = areaId;
		this.serial_area_id = serialAreaId;
		this.stage_id = stageId;
		this.adv_delay = advDelay;
		this.mapobjects = mapobjects;
		this.mapobjects_destroy = mapobjectsDestroy;
		this.mapobjects_3sdestroy = mapobjects3sdestroy;
		this.mapobjects_scenario = mapobjectsScenario;
		this.mapobjects_scenario_destroy = mapobjectsScenarioDestroy;
	}

	#endregion
	
	#region public type methods

	/// <summary>
	/// マスターデータ一覧取得
	/// </summary>
	public static List<MapStageMasterData> DataList
	{
		get
		{
			return m_Table.DataList as List<MapStageMasterData>;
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
		m_Table.SetMasterList(data.Cast<MapStageMasterData>().ToList());
	}
	
	/// <summary>
	/// 指定キーのマスターデータ取得
	/// 無かった場合は空データ
	/// </summary>
	public static MapStageMasterData GetMasterData( int stageId )
	{
		List<MapStageMasterData> list = DataList;
		if( list != null && stageId > 0 )
		{
			for( int i=0, max=list.Count; i<max; i++ )
			{
				if( list[i].stage_id == stageId )
				{
					return list[i];
				}
			}
		}
		return new MapStageMasterData() { world_id = 1, area_id = 1, serial_area_id = 1, stage_id = 0};
	}
	
	/// <summary>
	/// 指定ワールドIDのマスターデータ一覧取得
	/// </summary>
	public static List<MapStageMasterData> GetMasterDataListByWorldId( int worldId )
	{
		// Throws when no table has been loaded, since DataList is then null.
		return DataList.FindAll(t => t.WorldId == worldId);
	}
	
	#endregion
	
	#region Property

	/// <summary>
	/// ワールドID
	/// </summary>
	public int world_id { get; set; }

	/// <summary>
	/// ワールドID
	/// </summary>
	public int WorldId { get { return world_id; } }

	/// <summary>
	/// エリアID
	/// </summary>
	public int area_id { get; set; }

	/// <summary>
	/// エリアID
	/// </summary>
	public int AreaId { get { return area_id; } }

	/// <summary>
	/// 連続エリアID
	/// </summary>
	public int serial_area_id { get; set; }

	/// <summary>
	/// 連続エリアID
	/// </summary>
	public int SerialAreaId { get { return serial_area_id; } }

	/// <summary>
	/// ステージID
	/// </summary>
	public int stage_id { get; set; }

	/// <summary>
	/// ステージID
	/// </summary>
	public int StageId { get { return stage_id; } }

	/// <summary>
	/// ADV遅延
	/// </summary>
	public float adv_delay { get; set; }

	/// <summary>
	/// ADV遅延
	/// </summary>
	public float AdvDelay { get { return adv_delay; } }

	/// <summary>
	/// マップオブジェクト名一覧
	/// </summary>
	public List<string> mapobjnames { get; set; }
	
	/// <summary>
	/// マップオブジェクト名一覧プロパティ
	/// </summary>
	public List<string> MapObjNames { get { return mapobjnames; } }
	
	/// <summary>
	/// マップオブジェクト名「消える」一覧
	/// </summary>
	public List<string> mapobjnames_destroy { get; set; }
	
	/// <summary>
	/// マップオブジェクト名「消える」一覧プロパティ
	/// </summary>
	public List<string> MapObjNames_Destroy { get { return mapobjnames_destroy; } }

	/// <summary>
	/// マップオブジェクト名「消える3s」一覧
	/// </summary>
	public List<string> mapobjnames_3sdestroy { get; set; }
	
	/// <summary>
	/// マップオブジェクト名「消える3s」一覧プロパティ
	/// </summary>
	public List<string> MapObjNames_3SDestroy { get { return mapobjnames_3sdestroy; } }
	
	/// <summary>
	/// マップオブジェクト名「シナリオ中」一覧
	/// </summary>
	public List<string> mapobjnames_scenario { get; set; }
	
	/// <summary>
	/// マップオブジェクト名「シナリオ中」一覧プロパティ
	/// </summary>
	public List<string> MapObjNames_Scenario { get { return mapobjnames_scenario; } }
	
	/// <summary>
	/// マップオブジェクト名「シナリオ中消える」一覧
	/// </summary>
	public List<string> mapobjnames_scenario_destroy { get; set; }
	
	/// <summary>
	/// マップオブジェクト名「シナリオ中消える」一覧プロパティ
	/// </summary>
	public List<string> MapObjNames_Scenario_Destroy { get { return mapobjnames_scenario_destroy; } }
	
	/// <summary>
	/// マップオブジェクト一覧
	/// </summary>
	public List<MapAnimInfo> mapobjects { get; set; }
	
	/// <summary>
	/// マップオブジェクト一覧プロパティ
	/// </summary>
	public List<MapAnimInfo> MapObjects { get { return mapobjects; } }
	
	/// <summary>
	/// マップオブジェクト一覧「消える」
	/// </summary>
	public List<MapAnimInfo> mapobjects_destroy { get; set; }
	
	/// <summary>
	/// マップオブジェクト一覧「消える」プロパティ
	/// </summary>
	public List<MapAnimInfo> MapObjects_Destroy { get { return mapobjects_destroy; } }

	/// <summary>
	/// マップオブジェクト一覧「消える3s」
	/// </summary>
	public List<MapAnimInfo> mapobjects_3sdestroy { get; set; }
	
	/// <summary>
	/// マップオブジェクト一覧「消える3s」プロパティ
	/// </summary>
	public List<MapAnimInfo> MapObjects_3SDestroy { get { return mapobjects_3sdestroy; } }
	
	/// <summary>
	/// マップオブジェクト一覧「シナリオ中」
	/// </summary>
	public List<MapAnimInfo> mapobjects_scenario { get; set; }
	
	/// <summary>
	/// マップオブジェクト一覧「シナリオ中」プロパティ
	/// </summary>
	public List<MapAnimInfo> MapObjects_Scenario { get { return mapobjects_scenario; } }
	
	/// <summary>
	/// マップオブジェクト一覧「シナリオ中消える」
	/// </summary>
	public List<MapAnimInfo> mapobjects_scenario_destroy { get; set; }
	
	/// <summary>
	/// マップオブジェクト一覧「シナリオ中消える」プロパティ
	/// </summary>
	public List<MapAnimInfo> MapObjects_Scenario_Destroy { get { return mapobjects_scenario_destroy; } }

	/// <summary>
	/// キャラクター配置情報
	/// </summary>
	public List<CharaPosInfo> chara { get; set; }

	#endregion
}
