/*
 * Holds obstacle-group rows and turns each row's three rate lists into weighted spawn entries.
 * GetData picks the row whose group_id matches, else the row with group_id 0, else null.
 * ObstacleGroupData then expands that row into a list of gimmick type, HP step and rate entries.
 * SetMasterRecords fills the shared static table that DataList and GetData read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 無限ゲーム：障害物グループマスターデータ
/// </summary>
public class InfinityObstacleGroupMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.InfinityObstacleGroupMasterData);
	
	// =========================================
	// Properties.

	public int group_id { get; set; }
	/// <summary>
	/// In each of these lists the index is the HP step and the value is the weight, and a 0 weight
	/// means that step is never produced. All three lists must be non-null when ObstacleGroupData
	/// is read, since it reads their Count.
	/// </summary>
	public List<int> stone_plate_rate { get; set; }
	public List<int> ice_block_rate { get; set; }
	public List<int> rock_block_rate { get; set; }

	public List<InfinityObstacleGroupData> ObstacleGroupData
	{
		get
		{
			// A new list is built on every read. Stone plates come first, then ice, then rocks,
			// each in rising HP order.
			List<InfinityObstacleGroupData> list = new List<InfinityObstacleGroupData>();

			int i = 0;
			PuzzleSetting.BoardBitType gimic_type = PuzzleSetting.BoardBitType.None;
			PuzzleSetting.BoardBitType hp = PuzzleSetting.BoardBitType.AddLife0;
			
			i = 0;
			for (; i < stone_plate_rate.Count; i++)
			{
				if (stone_plate_rate[i] == 0)
				{
					continue;
				}
				
				gimic_type = PuzzleSetting.BoardBitType.StonePlate1;
				// hp is AddLife0's underlying value plus i. For example, stone_plate_rate {0, 30,
				// 10} yields (StonePlate1, AddLife0+1, 30) and (StonePlate1, AddLife0+2, 10).
				hp = PuzzleSetting.BoardBitType.AddLife0 + i;
				
				list.Add(new InfinityObstacleGroupData(gimic_type, hp, stone_plate_rate[i]));
			}


			i = 0;
			for (; i < ice_block_rate.Count; i++)
			{
				if (ice_block_rate[i] == 0)
				{
					continue;
				}
				
				// Ice block weights map to the Stone bit type.
				gimic_type = PuzzleSetting.BoardBitType.Stone;
				hp = PuzzleSetting.BoardBitType.AddLife0 + i;
				
				list.Add(new InfinityObstacleGroupData(gimic_type, hp, ice_block_rate[i]));
			}

			i = 0;
			for (; i < rock_block_rate.Count; i++)
			{
				if (rock_block_rate[i] == 0)
				{
					continue;
				}
				
				// Rock weights follow the same index-to-HP rule as the other two lists.
				gimic_type = PuzzleSetting.BoardBitType.Rock;
				hp = PuzzleSetting.BoardBitType.AddLife0 + i;
				
				list.Add(new InfinityObstacleGroupData(gimic_type, hp, rock_block_rate[i]));
			}
			
			return list;
		}
	}

	// getter.
	public static List<InfinityObstacleGroupMasterData> DataList
	{
		get
		{
			return (List<InfinityObstacleGroupMasterData>)m_Table.DataList;
		}
	}

	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		m_Table.SetMasterList(data.Cast<InfinityObstacleGroupMasterData>().ToList());
	}

	/// <summary>
	/// The search works as in the other group tables: an exact group_id match first, then the row
	/// with group_id 0. It returns null for an empty list or when both passes miss.
	/// </summary>
	public static InfinityObstacleGroupMasterData GetData(int group_id)
	{
		List<InfinityObstacleGroupMasterData> list = DataList;
		
		if (list == null || list.Count <= 0)
		{
			return null;
		}

		InfinityObstacleGroupMasterData result = null;
		int cnt = list.Count;

        for (int i = 0; i < cnt; i++)
        {
			if (list[i] == null)
			{
				continue;
			}
            if (list[i].group_id == group_id)
			{
				result = list[i];
				break;
			}
        }
		
        if (result == null)
		{
	        for (int i = 0; i < cnt; i++)
	        {
	            if (list[i] == null)
				{
					continue;
				}
	            if (list[i].group_id == 0)
				{
					result = list[i];
					break;
				}
	        }
        }
		return result;
	}
}
/// <summary>
/// One weighted spawn option produced by ObstacleGroupData. Its values come only from the
/// constructor there, though the setters are public.
/// </summary>
public class InfinityObstacleGroupData
{
	public InfinityObstacleGroupData(PuzzleSetting.BoardBitType type, PuzzleSetting.BoardBitType hp, int rate)
	{
		this.gimic_type = type;
		this.hp = hp;
		this.rate = rate;
	}
	
	/// <summary>
	/// ギミックのタイプ
	/// </summary>
	public PuzzleSetting.BoardBitType gimic_type { get; set; }
	/// <summary>
	/// ギミックのhp
	/// </summary>
	public PuzzleSetting.BoardBitType hp { get; set; }
	/// <summary>
	/// ギミック出現比率
	/// </summary>
	public int rate { get; set; }

}
