/*
 * Stores bomb-bonus group rows in a static MasterDataTable and looks a row up by group id. When no
 * row matches, the lookup falls back to the row whose group_id is 0. GetData reads DataList, so
 * rows must be loaded through SetMasterRecords first. With a null or empty list it returns null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 無限ゲーム：ボムボーナスグループマスターデータ
/// </summary>
public class InfinityBomeBonusGroupMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.InfinityBomeBonusGroupMasterData);
	
	// =========================================
	// Properties.
	
	public InfinityBomeBonusGroupMasterData()
	{
	}
		

	/// <summary>
	/// スコアタイプが経過スコアタイプ：経過スコア目指し値
	/// </summary>
	public int target_score { get; set; }
	public int group_id { get; set; }
	public int spown_num { get; set; }

	// getter.
	public static List<InfinityBomeBonusGroupMasterData> DataList
	{
		get
		{
			return (List<InfinityBomeBonusGroupMasterData>)m_Table.DataList;
		}
	}

	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		m_Table.SetMasterList(data.Cast<InfinityBomeBonusGroupMasterData>().ToList());
	}

	/// <summary>
	/// With group ids {0, 2, 5}, a request for 5 returns that row, while a request for 3 finds
	/// nothing and the second pass returns the group-0 row. On duplicate ids the first match wins.
	/// The result is null if neither pass matches.
	/// </summary>
	public static InfinityBomeBonusGroupMasterData GetData(int group_id)
	{
		List<InfinityBomeBonusGroupMasterData> list = DataList;
		
		if (list == null || list.Count <= 0)
		{
			return null;
		}

		InfinityBomeBonusGroupMasterData result = null;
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
		
        // The second scan runs only after a miss, so a row with group_id 0 acts as the default for
        // unknown groups.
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
