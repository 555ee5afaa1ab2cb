/*
 * Holds per-event settings for infinite mode. These are mostly list-valued tables for skill, score
 * and obstacle turn bonuses, colour-bomb thresholds, initial bombs and bonus spawns. GetData
 * returns the row whose event_id matches, or the row with event_id 0 as a default, or null when
 * neither exists or nothing is loaded. Rows come from SetMasterRecords through the shared static
 * MasterDataTable that DataList reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 無限ゲーム：状況によって周回数マスターデータ
/// </summary>
public class InfinitySettingMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.InfinitySettingMasterData);
	
	// =========================================
	// Properties.
	
	public InfinitySettingMasterData()
	{
	}
		
	/// <summary>
	/// A row with event_id 0 serves as the default that GetData falls back to.
	/// </summary>
	public int event_id { get; set; }
	/// <summary>
	/// スキルの使用回数とスキル回復上乗せ値
	/// </summary>
	public List<int> skill_used_scores { get; set; }
	/// <summary>
	/// スキルの使用回数とスキル回復上乗せ値
	/// </summary>
	public List<int> skill_plus_turn_values { get; set; }
	/// <summary>
	/// スコアの回数とターンの上乗せの表
	/// </summary>
	public List<int> score_plus_timing_table { get; set; }
	/// <summary>
	/// スコアの一定の位になった時の増減数
	/// </summary>
	public int score_plus_timing_more_value { get; set; }
	/// <summary>
	/// スコアの上乗せ数
	/// </summary>
	public int score_plus_turn_value { get; set; }
	/// <summary>
	/// 障害物生成が上乗せさてる回数
	/// </summary>
	public List<int> obstacle_plus_timing_table { get; set; }
	/// <summary>
	/// スポーンさせるグループID
	/// </summary>
	public List<int> obstacle_group_id_list { get; set; }
	/// <summary>
	/// 障害物の上乗せ数
	/// </summary>
	public List<int> obstacle_plus_values { get; set; }
	/// <summary>
	/// 障害物の数が上乗せされる時の数
	/// </summary>
	public int obstacle_plus_timing_more_value { get; set; }
	/// <summary>
	/// カラーボムに必要なスコア
	/// </summary>
	public List<int> color_change_score_values { get; set; }
	/// <summary>
	/// 初期配置のカラーボムの色数
	/// </summary>
	public List<int> color_nums { get; set; }
	/// <summary>
	/// 初期配置のボムの設定 (int[2] {PuzzleSetting.BoardBitType,num})
	/// </summary>
	public List<int> init_arrangement_bom_bit_types { get; set; }
	/// <summary>
	/// 初期配置のボムの設定 (int[2] {PuzzleSetting.BoardBitType,num})
	/// </summary>
	public List<int> init_arrangement_bom_nums { get; set; }
	/// <summary>
	/// 今のスコアタイプにあったボムグループ
	/// </summary>
	public List<int> bom_bonus_spown_nums { get; set; }
	/// <summary>
	/// 累積スコアを獲得するたびに消費できるボーナスが溜まるビュー(ボーナス獲得が可能かを表すビュー)の増加量
	/// </summary>
	public int bonus_earn_certain_score_value { get; set; }
	// getter.
	public static List<InfinitySettingMasterData> DataList
	{
		get
		{
			// The cast assumes the table holds a List of this class, which SetMasterRecords
			// guarantees.
			return (List<InfinitySettingMasterData>)m_Table.DataList;
		}
	}

	// 更新.
	public static void SetMasterRecords(IList data)
	{		
		// Replaces every stored row. Elements of another type make Cast throw.
		m_Table.SetMasterList(data.Cast<InfinitySettingMasterData>().ToList());
	}

	/// <summary>
	/// With rows for events {0, 12}, GetData(12) returns the second row and GetData(40) returns the
	/// event-0 row. The first match wins, so later rows with a repeated event_id are never
	/// returned.
	/// </summary>
	public static InfinitySettingMasterData GetData(int eventId)
	{
		List<InfinitySettingMasterData> list = DataList;

		// A missing list and an empty list both return null before any search.
		if (list == null || list.Count <= 0)
		{
			return null;
		}

        InfinitySettingMasterData result = null;
		int cnt = list.Count;
        for (int i = 0; i < cnt; i++)
        {
			if (list[i] == null)
			{
				continue;
			}
			if (list[i].event_id == eventId)
			{
				result = list[i];
				break;
			}
        }
		// The fallback pass runs only after the exact search misses, and it skips null entries the
		// same way.
		if (result == null)
		{
	        for (int i = 0; i < cnt; i++)
	        {
	            if (list[i] == null)
				{
					continue;
				}
				if (list[i].event_id == 0)
				{
					result = list[i];
					break;
				}
	        }
		}
		return result;
	}
}
