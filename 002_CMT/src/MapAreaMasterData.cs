/*
 * Holds map-area records in a static master table and returns one by serial area id, or a blank
 * record with zeroed ids when there is no match. The full constructor replaces null animation
 * lists with empty ones and clears the completion state. CheckAreaCompletedState must run before
 * IsCompleted, IsNeedPlayCompletedEffect or LastStageIdInArea mean anything. It asks
 * StageMasterData for the last stage of the serial area under the Normal event type and reads that
 * stage's map object status from StageList. When that status is not Complete, it compares the
 * stars earned in the stage's world and area with the area's total.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapAreaMasterData
{
    /// <summary>
    /// Shared by every instance of the class; SetMasterRecords fills it and DataList and DataMax
    /// read from it.
    /// </summary>
    private static MasterDataTable m_Table = new MasterDataTable
    (
        MasterDataType.MapAreaMasterData
    );
	
	public MapAreaMasterData(){}
	
	public MapAreaMasterData
    (
		int worldId,
		int areaId,
		int serialAreaId,
		int stageId,
		float advDelay,
		List<MapAnimInfo> mapobjects,
		List<MapAnimInfo> mapobjectsDestroy,
		List<MapAnimInfo> mapobjects3sdestroy,
        float centerWorldPosX,
        float centerWorldPosY,
        float centerWorldPosZ
	)
	{
		world_id = worldId;
		area_id = areaId;
		serial_area_id = serialAreaId;
		this.mapobjects = mapobjects;
		mapobjects_destroy = mapobjectsDestroy;
		mapobjects_3sdestroy = mapobjects3sdestroy;
        center_world_pos_x = centerWorldPosX;
        center_world_pos_y = centerWorldPosY;
        center_world_pos_z = centerWorldPosZ;

        // The completion fields start cleared, and only CheckAreaCompletedState sets them again.
        IsCompleted = false;
        IsNeedPlayCompletedEffect = false;
        LastStageIdInArea = 0;

        // Only the three MapAnimInfo lists are given empty defaults, so callers can iterate them
        // without a null check; the name lists and chara are left as they are.
        if (this.mapobjects == null)
        {
            this.mapobjects = new List<MapAnimInfo>();
        }
        if (mapobjects_destroy == null)
        {
            mapobjects_destroy = new List<MapAnimInfo>();
        }
        if (mapobjects_3sdestroy == null)
        {
            mapobjects_3sdestroy = new List<MapAnimInfo>();
        }
	}
    public static List<MapAreaMasterData> DataList
    {
        get
        {
            // Casts the table's stored list back to the concrete list type that SetMasterRecords
            // passes in.
            return (List<MapAreaMasterData>)m_Table.DataList;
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
        // Cast throws InvalidCastException if any element of data is not a MapAreaMasterData.
        m_Table.SetMasterList(data.Cast<MapAreaMasterData>().ToList());
    }
    public static MapAreaMasterData GetMasterData(int serialAreaId)
    {
        var list = DataList;
        if (list != null)
        {
            // Ids of zero or less skip the scan. The scan is linear and returns the first match,
            // so duplicate serial ids resolve to the earliest entry.
            if (serialAreaId > 0)
            {
                for (int i = 0, max = list.Count; i < max; i++)
                {
                    if (list[i].serial_area_id == serialAreaId)
                    {
                        return list[i];
                    }
                }
            }
        }
        // Never returns null. A miss, or GetMasterData(0), yields a record whose serial_area_id is
        // 0, and callers can test for that.
        return new MapAreaMasterData()
        {
            world_id = 0,
            area_id = 0,
            serial_area_id = 0,
        };
    }
    public int world_id
    {
        get;
        set;
    }
    public int WorldId { get { return world_id; } }
    public int area_id
    {
        get;
        set;
    }
    public int AreaId { get { return area_id; } }
    public int serial_area_id
    {
        get;
        set;
    }
    public int SerialAreaId { get { return serial_area_id; } }
    public List<string> mapobjnames
    {
        get;
        set;
    }
    public List<string> MapObjNames { get { return mapobjnames; } }
    public List<string> mapobjnames_destroy
    {
        get;
        set;
    }
    public List<string> MapObjNames_Destroy { get { return mapobjnames_destroy; } }
    public List<string> mapobjnames_3sdestroy
    {
        get;
        set;
    }
    public List<string> MapObjNames_3SDestroy { get { return mapobjnames_3sdestroy; } }
    public List<MapAnimInfo> mapobjects
    {
        get;
        set;
    }
    public List<MapAnimInfo> MapObjects { get { return mapobjects; } }
    public List<MapAnimInfo> mapobjects_destroy
    {
        get;
        set;
    }
    public List<MapAnimInfo> MapObjects_Destroy { get { return mapobjects_destroy; } }
    public List<MapAnimInfo> mapobjects_3sdestroy
    {
        get;
        set;
    }
    public List<MapAnimInfo> MapObjects_3SDestroy { get { return mapobjects_3sdestroy; } }
    public List<CharaPosInfo> chara
    {
        get;
        set;
    }
    public float center_world_pos_x
    {
        get;
        set;
    }
    public float center_world_pos_y
    {
        get;
        set;
    }
    public float center_world_pos_z
    {
        get;
        set;
    }
    /// <summary>
    /// Builds a new Vector3 from the three stored floats on every read.
    /// </summary>
    public Vector3 CenterWorldPos
    {
        get
        {
            return new Vector3(center_world_pos_x, center_world_pos_y, center_world_pos_z);
        }
    }
    public bool IsCompleted
    {
        get;
        set;
    }
    public bool IsNeedPlayCompletedEffect
    {
        get;
        set;
    }

    public int LastStageIdInArea
    {
        get;
        set;
    }

    public void CheckAreaCompletedState()
    {
        // Uses the Normal event type with event id 0. The same values are passed on to StageList
        // and to the star check below.
        LastStageIdInArea = StageMasterData.GetLastStageIdInSerialArea(AppDefine.EventType.Normal, 0, SerialAreaId);
        var status = StageList.GetInstance().GetMapObjectStatus(AppDefine.EventType.Normal, 0, LastStageIdInArea);
        // A Complete status marks the area done and clears the effect flag. Any other status
        // leaves the area not done, and the flag then depends on the star count.
        if (status == AppDefine.MapObjectGetStatus.Complete)
        {
            IsCompleted = true;
            IsNeedPlayCompletedEffect = false;
        }
        else
        {
            IsCompleted = false;
            IsNeedPlayCompletedEffect = IsNeedPlayAreaCompletedEffect(LastStageIdInArea);
        }
    }

    private bool IsNeedPlayAreaCompletedEffect( int stageId )
    {
        StageMasterData stage = StageMasterData.GetData( AppDefine.EventType.Normal, 0, stageId );
        // A returned record whose stage_id differs from the requested id counts as no match, so no
        // effect is flagged.
        if ( stage.stage_id != stageId )
        {
            return false;
        }
        
        int StageStar = StageList.GetInstance().GetStarNumInArea( AppDefine.EventType.Normal, 0, stage.world_id, stage.area_id );
        int starMax = StageMasterData.GetTotalStarInArea( AppDefine.EventType.Normal, 0, stage.world_id, stage.area_id );
        
		// For example, 9 stars earned out of 9 returns true and 8 out of 9 returns false. An area
		// with 0 of 0 also returns true.
		if( StageStar >= starMax )
        {
			return true;
		}
		
        return false;
	}
}
