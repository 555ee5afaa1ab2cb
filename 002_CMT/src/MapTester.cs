/*
 * Builds stage and area layout data from the MapStage and MapArea master lists, merging the area
 * data into entries already set in the scene. The lookup methods call CheckInit, so the first
 * query runs Init lazily. Calling Init again rebuilds the stage table but reuses the existing area
 * objects. Character positions from master data become enum-keyed entries, and each entry gets its
 * own copy of the default movement range. The class also exposes debug flags for the camera and
 * cloud rectangles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// マップのステージ・エリア配置データを持つ（マスターデータから組み立て、シーン上の設定で補う）。
/// カメラ矩形・雲矩形のデバッグ表示フラグもここで持つ。シーンに無ければ初回アクセスで作られる。
/// </summary>
public class MapTester : StaticMonoBehaviour<MapTester>
{
	[SerializeField] private bool m_IsShowCameraRect = false;	// カメラ矩形のデバッグ表示
	[SerializeField] private bool m_IsShowCloudRect = false;	// 雲矩形のデバッグ表示

	/// <summary>シーン上で設定するエリアデータ（雲のテクスチャ位置など）。Init でマスターの内容が上書きされる</summary>
	[SerializeField] private List<MapAreaData> m_AreaDataList = new List<MapAreaData>();

	/// <summary>マスターに移動範囲が無いキャラクターの移動範囲 [上, 下, 左, 右]</summary>
	[SerializeField] private float[] m_DefaultMovementRange = new float[] { 0.5f, 0.5f, 1f, 1f };

	/// <summary>
	/// Keyed by stage id. Init keeps only the first master entry for each positive id.
	/// </summary>
	private Dictionary<int, MapStageData> m_StageDataTable = new Dictionary<int, MapStageData>();
	/// <summary>
	/// GetLastCharaPosInfo relies on this order to scan backwards from the highest id.
	/// </summary>
	private List<int> m_StageIds = new List<int>();	// 昇順
	private bool m_IsInitialized = false;

	public bool IsShowCameraRect { get { return m_IsShowCameraRect; } }
	public bool IsShowCloudRect { get { return m_IsShowCloudRect; } }

	/// <summary>
	/// マスターデータ（MapStage / MapArea）からステージとエリアのデータを作り直す
	/// </summary>
	public void Init()
	{
		// Clearing both collections lets Init run more than once without Dictionary.Add throwing
		// on ids that are already present.
		m_StageDataTable.Clear();
		m_StageIds.Clear();
		// A null serialized list is replaced, so the Find and Add calls below always have a list
		// to work on.
		if (m_AreaDataList == null)
		{
			m_AreaDataList = new List<MapAreaData>();
		}

		List<MapStageMasterData> stageList = MapStageMasterData.DataList;
		if (stageList != null)
		{
			foreach (MapStageMasterData master in stageList)
			{
				// Skips null entries, ids of zero or below, and repeated ids, so the first entry
				// for a stage id wins.
				if (master == null || master.StageId <= 0 || m_StageDataTable.ContainsKey(master.StageId))
				{
					continue;
				}
				MapStageData data = new MapStageData();
				data.StageID = master.StageId;
				data.WorldID = master.WorldId;
				data.AreaID = master.SerialAreaId;
				// ToCharaPosInfo never returns null, so every stage's Chara is a list, possibly an
				// empty one.
				data.Chara = ToCharaPosInfo(master.chara);
				m_StageDataTable.Add(data.StageID, data);
				m_StageIds.Add(data.StageID);
			}
			m_StageIds.Sort();
		}

		List<MapAreaMasterData> areaList = MapAreaMasterData.DataList;
		if (areaList != null)
		{
			foreach (MapAreaMasterData master in areaList)
			{
				// Repeated serial area ids are not skipped here: a later entry finds the object
				// made by an earlier one and overwrites it, so the last entry wins.
				if (master == null || master.SerialAreaId <= 0)
				{
					continue;
				}
				// シーン上に同じエリアがあればそれを使う（テクスチャ位置などの設定を残す）
				MapAreaData area = m_AreaDataList.Find(t => t != null && t.SerialAreaID == master.SerialAreaId);
				if (area == null)
				{
					area = new MapAreaData();
					m_AreaDataList.Add(area);
				}
				area.WorldID = master.WorldId;
				area.AreaID = master.AreaId;
				area.SerialAreaID = master.SerialAreaId;
				area.CenterWorldPos = master.CenterWorldPos;
				area.LastStageIDInArea = StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.Normal, 0, master.SerialAreaId);
				// Uses the master name list when it has entries; otherwise collects the non-empty
				// Name of each animation object.
				area.MapObjNames = ToNameList(master.MapObjNames, master.MapObjects);
				area.MapObjNames_Destroy = ToNameList(master.MapObjNames_Destroy, master.MapObjects_Destroy);
				area.MapObjNames_3SDestroy = ToNameList(master.MapObjNames_3SDestroy, master.MapObjects_3SDestroy);
				List<MapStageData.CharaPosInfo> perfect = ToCharaPosInfo(master.chara);
				// Replaces Chara only when at least one position parsed, so an empty master list
				// keeps whatever the scene set.
				if (perfect.Count > 0)
				{
					area.Chara = perfect;
				}
			}
		}

		m_IsInitialized = true;
	}

	/// <summary>ステージIDの配置データ（無ければエリア0の空データ）</summary>
	public MapStageData GetMapStageData(int stageId)
	{
		CheckInit();
		MapStageData data;
		if (m_StageDataTable.TryGetValue(stageId, out data))
		{
			return data;
		}
		// The fallback is a new object that is not stored, so each call for an unknown id returns
		// a fresh instance and changes to it are lost.
		return new MapStageData() { StageID = stageId, AreaID = 0 };
	}

	/// <summary>通算エリアIDのエリアデータ（無ければ null）</summary>
	public MapAreaData GetMapAreaData(int areaId)
	{
		CheckInit();
		// Linear search that returns the first match, or null.
		return m_AreaDataList.Find(t => t != null && t.SerialAreaID == areaId);
	}

	/// <summary>エリアを全クリアした時のキャラクター配置（設定が無ければ null）</summary>
	public List<MapStageData.CharaPosInfo> GetPerfectCharaPos(int areaId)
	{
		MapAreaData area = GetMapAreaData(areaId);
		// An empty list counts as no setting, the same as null.
		if (area == null || area.Chara == null || area.Chara.Count <= 0)
		{
			return null;
		}
		return area.Chara;
	}

	/// <summary>
	/// 最終クリアステージ時点のキャラクター配置。そのステージに設定が無ければ、それより前で設定のある最後のステージのもの
	/// </summary>
	public List<MapStageData.CharaPosInfo> GetLastCharaPosInfo(int lastClearStageId)
	{
		CheckInit();
		// Walks ids from highest to lowest, skips ids above lastClearStageId, and returns the
		// first non-empty list. With ids 1, 3 and 5, where only 1 and 3 have positions, a value of
		// 4 skips 5 and returns stage 3's list. If no id is low enough, the result is null.
		for (int i = m_StageIds.Count - 1; i >= 0; --i)
		{
			if (m_StageIds[i] > lastClearStageId)
			{
				continue;
			}
			// The indexer cannot miss, because Init fills m_StageIds and the table together.
			MapStageData data = m_StageDataTable[m_StageIds[i]];
			if (data.Chara != null && data.Chara.Count > 0)
			{
				return data.Chara;
			}
		}
		return null;
	}

	private void CheckInit()
	{
		if (!m_IsInitialized)
		{
			Init();
		}
	}

	private List<MapStageData.CharaPosInfo> ToCharaPosInfo(List<CharaPosInfo> src)
	{
		List<MapStageData.CharaPosInfo> list = new List<MapStageData.CharaPosInfo>();
		if (src == null)
		{
			return list;
		}
		foreach (CharaPosInfo pos in src)
		{
			MapCharaController.Chara chara;
			// Names are matched to the enum without regard to case, and entries that do not match
			// are dropped.
			if (pos == null || string.IsNullOrEmpty(pos.chara_name)
				|| !Enum.TryParse<MapCharaController.Chara>(pos.chara_name, true, out chara))
			{
				continue;
			}
			MapStageData.CharaPosInfo info = new MapStageData.CharaPosInfo();
			info.CharaName = chara;
			info.WorldPos = new Vector2(pos.world_pos_x, pos.world_pos_y);
			// Each entry gets its own clone, so editing one movement range changes neither the
			// serialized default nor the other entries.
			info.MovementRange = (float[])m_DefaultMovementRange.Clone();
			list.Add(info);
		}
		return list;
	}

	private static List<string> ToNameList(List<string> names, List<MapAnimInfo> objects)
	{
		// A copy is returned, so later edits do not reach the master list.
		if (names != null && names.Count > 0)
		{
			return new List<string>(names);
		}
		List<string> list = new List<string>();
		if (objects != null)
		{
			foreach (MapAnimInfo info in objects)
			{
				if (info != null && !string.IsNullOrEmpty(info.Name))
				{
					list.Add(info.Name);
				}
			}
		}
		return list;
	}
}
