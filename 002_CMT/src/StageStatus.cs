/*
 * StageStatus holds one stage's progress as received, and StageEventGroup gathers one event's
 * stages into a list indexed by stage_id - 1. Set grows that list with null slots up to the
 * highest stage_id seen and tracks the largest world_id. The lookups then walk the list, skipping
 * empty slots. The world and area filters stop at the first larger value, so they expect stages
 * ordered by stage_id to run in ascending world and area order.
 */
using System.Collections.Generic;

public class StageStatus
{
	public int user_id { get; set; }
	public int category { get; set; }
	public int event_id { get; set; }
	public int world_id { get; set; }
	public int area_id { get; set; }
	public int stage_id { get; set; }
	public int progress_value { get; set; }
	public int status { get; set; }
	public int reward_status { get; set; }
	public int object_status { get; set; }
	public int play_count { get; set; }
	public int star_1 { get; set; }
	public int star_2 { get; set; }
	public int star_3 { get; set; }
	public int high_score { get; set; }
	public string insert_date { get; set; }
	public string update_date { get; set; }

	/// <summary>
	/// Stars are counted in order, so a missing earlier star caps the count: star_1=1, star_2=0,
	/// star_3=1 gives 1.
	/// </summary>
	public int GetStarNum()
	{
		if (star_1 <= 0)
		{
			return 0;
		}
		else if (star_2 <= 0)
		{
			return 1;
		}
		else if (star_3 <= 0)
		{
			return 2;
		}
		return 3;
	}
}
public class StageEventGroup
{
	public int event_id { get; private set; }
	public List<StageStatus> stage_list { get; set; }
	public int stage_num;
	public int world_num;

	public StageEventGroup(int _event_id)
	{
		event_id = _event_id;
		stage_list = new List<StageStatus>();
		stage_num = 0;
		world_num = 0;
	}

	public void Set(StageStatus[] stages)
	{
		if (stages == null)
		{
			return;
		}
		int i;
		int Length = stages.Length;
		for (i=0; i<Length; i++)
		{
			Set(stages[i]);
		}
	}

	public void Set(StageStatus stage)
	{
		if (stage == null)
		{
			return;
		}
		if (stage_num < stage.stage_id)
		{
			// The list grows by stage_id minus its current count. With 3 slots, stage_id 5 adds 2
			// null slots and stage_num becomes 5. stage_id must be at least 1, and setting the
			// same stage again replaces its slot.
			int add_num = stage.stage_id - stage_list.Count;
			int i;
			for (i=0; i<add_num; i++)
			{
				stage_list.Add(null);
				stage_num++;
			}
		}
		stage_list[stage.stage_id-1] = stage;
		if (world_num < stage.world_id)
		{
			world_num = stage.world_id;
		}
	}

	/// <summary>
	/// Scans from the highest slot down and returns the first stage whose status is not
	/// STATUS_UNCLEAR, or 0 when there is none.
	/// </summary>
	public int GetLastClearStageId()
	{
		int i = stage_num - 1;
		for (i=stage_num-1; i>=0; i--)
		{
			if (stage_list[i] == null)
			{
				continue;
			}
			else if (stage_list[i].status != Stage.STATUS_UNCLEAR)
			{
				return stage_list[i].stage_id;
			}
		}
		return 0;
	}

	/// <summary>
	/// Example: for stages ordered w1a1, w1a2, w2a1 and a request for world 1 area 2, w1a1 is
	/// skipped, w1a2 is added and the scan stops at w2a1.
	/// </summary>
	public List<StageStatus> GetStageStatusList(int world_id, int area_id)
	{
		List<StageStatus> ret = new List<StageStatus>();
		int i;
		for (i=0; i<stage_num; i++)
		{
			if (stage_list[i] == null)
			{
				continue;
			}
			else if (stage_list[i].world_id < world_id)
			{
				continue;
			}
			else if (stage_list[i].world_id > world_id)
			{
				break;
			}
			else if (stage_list[i].area_id < area_id)
			{
				continue;
			}
			else if (stage_list[i].area_id > area_id)
			{
				break;
			}
			else
			{
				ret.Add(stage_list[i]);
			}
		}

		return ret;
	}

	public List<StageStatus> GetStageStatusList(int world_id)
	{
		List<StageStatus> ret = new List<StageStatus>();
		int i;
		for (i=0; i<stage_num; i++)
		{
			if (stage_list[i] == null)
			{
				continue;
			}
			else if (stage_list[i].world_id < world_id)
			{
				continue;
			}
			else if (stage_list[i].world_id > world_id)
			{
				break;
			}
			else
			{
				ret.Add(stage_list[i]);
			}
		}

		return ret;
	}

	public StageStatus GetStageStatus(int stage_id)
	{
		// An id outside 1 to stage_num gives null, as does a slot that was never set.
		if (stage_id <= 0 || stage_id > stage_num)
		{
			return null;
		}
		return stage_list[stage_id-1];
	}

	public AppDefine.MapObjectGetStatus GetMapObjectStatus(int stage_id)
	{
		StageStatus stage_status = GetStageStatus(stage_id);
		if (stage_status == null)
		{
			return AppDefine.MapObjectGetStatus.None;
		}
		// object_status is cast straight to the enum, while a stage that is not loaded reports
		// None.
		return (AppDefine.MapObjectGetStatus)stage_status.object_status;
	}
}
