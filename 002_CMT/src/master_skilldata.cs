/*
 * Holds the skill master tables as structs, each with its own static MasterDataTable that
 * SetMasterRecords fills from an untyped list and that static lookups scan by id. SkillMasterData
 * is the hub: it stores ids into the exec-parameter, grow and needed-piece tables and resolves
 * them on each access. When an id is missing, it gets back a fallback record. SkillGrowData turns
 * accumulated experience into a level plus progress within that level, counting each card as
 * CARD_EXP experience. SkillNeedPieceMasterData maps a skill level to a piece count, with a
 * fallback of 50.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

//-----------------------------
// スキルのゲージの上昇値テーブル
//-----------------------------
public struct SkillGrowData
{
	/// <summary>
	/// One table per struct type, shared by every instance, so a reload through SetMasterRecords
	/// changes what every later lookup sees.
	/// </summary>
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SkillGrowData);

	public SkillGrowData(int growId, int[] needTable)
	{
		skill_grow_table_id = growId;
		need_grow_exp_table = new List<int>(needTable);
	}

	static public List<SkillGrowData> SkillGrowDataList
	{
		// The as cast yields null unless the table holds a List of exactly this type, and the
		// lookups below treat null as no data.
		get{ return m_Table.DataList as List<SkillGrowData>; }
	}

	public static void SetMasterRecords(IList data)
	{
		// Each element of data must be a boxed SkillGrowData; Cast throws InvalidCastException on
		// any other element type.
		m_Table.SetMasterList(data.Cast<SkillGrowData>().ToList());
	}

	//スキルの成長データを取得(いなかったら定義しない値を返す)
	public static SkillGrowData GetSkillGrowData(int growId)
	{
		// Linear scan returning the first record whose GrowId matches; ids of zero or below skip
		// the scan.
		List<SkillGrowData> dataList = SkillGrowDataList;

		if(dataList != null && growId > 0)
		{
			int num = dataList.Count;
			for(int i=0; i<num; i++)
			{
				if(dataList[i].GrowId == growId)
				{
					return dataList[i];
				}
			}
		}
		// Not-found record: GrowId is -1 and the exp table is null, so GetSkillGauge reports level
		// 1 and GetSkillMaxLevel returns 1.
		return new SkillGrowData{skill_grow_table_id = -1};
	}

	public static int CalculateExp(int num)
	{
		return num * CARD_EXP;
	}

    public int skill_grow_table_id{ get; set; }
	public int GrowId{ get{ return skill_grow_table_id; } }
	
	public List<int> need_grow_exp_table { get; set; }
	/// <summary>
	/// ToArray builds a new array on each read, so changing it leaves the record's list untouched.
	/// </summary>
	public int[] NeedExpTable
	{
		get
		{
			if(need_grow_exp_table == null)
			{
				return null;
			}
			return need_grow_exp_table.ToArray();
		}
	}

	//必要経験値を渡すとスキルゲージを取得
	public SkillGaugeData GetSkillGauge(int exp)
	{
		// need_grow_exp_table holds each level's own cost, not running totals, so the loop
		// subtracts costs until the remainder fits. With [100,200,300] and exp 250: 250 is not
		// below 100, leaving 150, and 150 < 200 gives level 2 with 150 of 200 filled. At 600 or
		// more every cost is consumed and max level 4 comes back with an empty gauge.
		if(need_grow_exp_table == null)
		{
			return new SkillGaugeData(1, 0.0f, 0.0f);
		}
		// Zero or negative experience is level 1 with nothing filled out of the first level's
		// cost.
		if (exp <= 0)
		{
			return new SkillGaugeData(1, 0.0f, need_grow_exp_table[0]);
		}

		int num = need_grow_exp_table.Count;
		for (int i = 0; i < num; ++i)
		{
			if (exp < need_grow_exp_table[i])
			{
				return new SkillGaugeData(i + 1, (float)exp, (float)need_grow_exp_table[i]);
			}
			exp -= need_grow_exp_table[i];
		}

		return new SkillGaugeData(GetSkillMaxLevel(), 0, 0);
	}

	//スキルレベルを渡すと、ゲージの値が取れる
	public int GetSkillGaugeForLevel(int level)
	{
		// Inverse of GetSkillGauge: the experience at which a level starts. With [100,200,300],
		// level 3 gives 100+200 = 300, and level 10 is clamped to 4, giving 600.
		int result = 0;
		if(need_grow_exp_table == null)
		{
			return result;
		}
		if (level <= 0)
		{
			return result;
		}
		if (level > GetSkillMaxLevel())
		{
			level = GetSkillMaxLevel();
		}

		for (int i = 0; i < level - 1; ++i)
		{
			result += need_grow_exp_table[i];
		}

		return result;
	}

	//カードの使用枚数からスキルゲージの計算
	public void GrowSkillGaugesByAddCard(int nowExp, int addCardNum, out SkillGaugeData nowGauge, out SkillGaugeData endGauge)
	{
		// CalculateExp multiplies by CARD_EXP, so 2 cards add 200 experience.
		GrowSkillGaugesByAddExp(nowExp, CalculateExp(addCardNum), out nowGauge, out endGauge);
	}
	//経験値からスキルゲージの計算
        public void GrowSkillGaugesByAddExp(int nowExp, int addExp, out SkillGaugeData nowGauge, out SkillGaugeData endGauge)
	{
		// Gauge before and after the gain; the two calls are independent of each other.
		nowGauge = GetSkillGauge(nowExp);
		endGauge = GetSkillGauge(nowExp + addExp);
	}

	public int GetSkillMaxLevel()
	{
		// n per-level costs give n+1 levels, because the last cost leads into a final level with
		// no further cost.
		if(need_grow_exp_table == null)
		{
			return 1;
		}
		return need_grow_exp_table.Count + 1;
	}
	//定数
	public const int CARD_EXP = 100;
}

//-----------------------------
// スキルのゲージの上昇必要カードテーブル
//-----------------------------
public struct SkillNeedPieceMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SkillNeedPieceMasterData);

	public SkillNeedPieceMasterData(int tableId, int[] pieces)
	{		
		skill_need_piece_table_id = tableId;
		need_pieces_table = new List<int>(pieces);
	}

	static public List<SkillNeedPieceMasterData> DataList
	{
		get{ return m_Table.DataList as List<SkillNeedPieceMasterData>; }
	}

	static public int DataMax
	{
		get{ return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<SkillNeedPieceMasterData>().ToList());
	}

	//IDからデータを取得(いなかったら定義しない値を返す)
	static public SkillNeedPieceMasterData GetMasterData(int tableId)
	{
		// Same convention as SkillGrowData: first match by TableId, otherwise id -1 with a null
		// piece table.
		List<SkillNeedPieceMasterData> dataList = DataList;
		
		if(dataList != null && tableId > 0)
		{
			int num = dataList.Count;
			for(int i=0; i<num; i++)
			{
				if(dataList[i].TableId == tableId)
				{
					return dataList[i];
				}
			}
		}
		return new SkillNeedPieceMasterData{skill_need_piece_table_id = -1};
	}

    public int skill_need_piece_table_id{ get; set; }
	public int TableId{ get{ return skill_need_piece_table_id; } }

    public List<int> need_pieces_table { get; set; }
	public int[] NeedPieces
	{
		get
		{
			if(need_pieces_table == null)
			{
				return null;
			}
			return need_pieces_table.ToArray();
		}
	}

	/// <summary>
	/// Level 1 reads index 0, and levels past the table reuse the last entry: with [5,10,20], level
	/// 2 gives 10 and level 7 gives 20. A null or empty table or a level of zero or below returns
	/// 50.
	/// </summary>
	public int GetNeedPieceNum(int skillLevel)
	{
		if(need_pieces_table == null)
		{
			return 50;
		}
		if(skillLevel <= 0 || need_pieces_table.Count <= 0)
		{
			return 50;
		}
		
		skillLevel--;
		if(skillLevel >= need_pieces_table.Count)
		{
			skillLevel = need_pieces_table.Count - 1;
		}
		return need_pieces_table[skillLevel];
	}
}

//-----------------------------
// スキルの種類マスターデータ
//-----------------------------
[System.Serializable]
public struct SkillTypeData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SkillTypeData);

	public SkillTypeData(int skillTypeId, string skillTypeName)
	{		
		skill_type_id = skillTypeId;
		skill_type_name = skillTypeName;
	}

	static public List<SkillTypeData> DataList
	{
		get{ return m_Table.DataList as List<SkillTypeData>; }
	}

	static public int DataMax
	{
		get{ return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<SkillTypeData>().ToList());
	}

	//IDからデータを取得
	static public SkillTypeData GetMasterData(int skillTypeId)
	{
		List<SkillTypeData> dataList = DataList;
		
		if(dataList != null && skillTypeId > 0)
		{
			// List.Find returns default(SkillTypeData) when nothing matches, so an unknown
			// positive id gives skill_type_id 0, while a null list or non-positive id gives 256
			// below.
			return dataList.Find(t => t.SkillTypeId == skillTypeId);
		}
		return new SkillTypeData{skill_type_id = 256};
	}

    public int skill_type_id{ get; set; }
	public int SkillTypeId{ get{ return skill_type_id; } }

    public string skill_type_name{ get; set; }
	public string SkillTypeName{ get{ return skill_type_name; } }
}

//-----------------------------
// スキルの実行パラメーターのマスターデータ
//-----------------------------
[System.Serializable]
public struct SkillExecParamData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SkillExecParamData);

	static public List<SkillExecParamData> DataList
	{
		get{ return m_Table.DataList as List<SkillExecParamData>; }
	}

	static public int DataMax
	{
		get{ return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<SkillExecParamData>().ToList());
	}

	//IDからデータを取得
	static public SkillExecParamData GetMasterData(int _id)
	{
		List<SkillExecParamData> dataList = DataList;
		
		if(dataList != null && _id > 0)
		{
			// An unmatched positive id yields a default record with id 0 rather than the -1 below.
			return dataList.Find(t => t.skill_exec_param_id == _id);
		}
		return new SkillExecParamData{skill_exec_param_id = -1};
	}

    public int skill_exec_param_id{ get; set; }
	public int SkillExecParamId{ get{ return skill_exec_param_id; } }

    public int skill_type{ get; set; }
	public int FilterId{ get{ return skill_type; } }
	public CardSkillDefine.SkillKind Type{ get{ return (CardSkillDefine.SkillKind)skill_type; } }

    public int gauge_up_type{ get; set; }
	public CardSkillDefine.SkillGaugeAddKind GaugeUpType{ get{ return (CardSkillDefine.SkillGaugeAddKind)gauge_up_type; } }

    public int exec_timing{ get; set; }
	public CardSkillDefine.SkillExecDelayTiming ExecTiming{ get{ return (CardSkillDefine.SkillExecDelayTiming)exec_timing; } }
}

//-----------------------------
// スキルのマスターデータ
//-----------------------------

[System.Serializable]
public struct SkillMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SkillMasterData);

	static public List<SkillMasterData> SkillMasterDataList
	{
		get{ return m_Table.DataList as List<SkillMasterData>; }
	}

	static public int SkillMasterMax
	{
		get{ return m_Table.DataMax; }
	}

	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<SkillMasterData>().ToList());
	}

	//スキルIDからデータを取得(いなかったら定義しない値を返す)
	static public SkillMasterData GetMasterData(int skillId)
	{
		List<SkillMasterData> dataList = SkillMasterDataList;
		
		if(dataList != null && skillId > 0)
		{
			int num = dataList.Count;
			for(int i=0; i<num; i++)
			{
				if(dataList[i].SkillId == skillId)
				{
					return dataList[i];
				}
			}
		}
		return new SkillMasterData{skill_id = -1};
	}

    public int skill_id{ get; set; }
	public int SkillId{ get{ return skill_id; } }

    public int skill_exec_param_id{ get; set; }
	public int SkillExecId{ get{ return skill_exec_param_id; } }
	/// <summary>
	/// Looked up again on every read, rescanning the exec-parameter table each time.
	/// </summary>
	public SkillExecParamData ExecParamData{ get{ return SkillExecParamData.GetMasterData(skill_exec_param_id); } }
	/// <summary>
	/// The skill type is not stored here but read from the linked exec parameter's skill_type.
	/// </summary>
	public int SkillTypeId{ get{ return ExecParamData.FilterId; } }

    public int skill_grow_id{ get; set; }
	public int SkillGrowId{ get{ return skill_grow_id; } }

    public int gauge_up_need_table_id{ get; set; }
	public int SkillNeedPieceId{ get{ return gauge_up_need_table_id; } }

    public List<int> skill_effect_param { get; set; }
	public int[] SkillEffectParam
	{
		get
		{
			if(skill_effect_param == null)
			{
				return null;
			}
			return skill_effect_param.ToArray();
		}
	}

    public List<int> skill_fixed_target_indexes { get; set; }
	public List<int> FixedTargetIndexes{ get{ return skill_fixed_target_indexes; } }

    public int exec_timing{ get; set; }
    public CardSkillDefine.SkillExecDelayTiming ExecTiming
    {
        get
        {
            // 0 means inherit the timing from the linked exec-parameter record; any other value
            // overrides it.
            if(exec_timing == 0)
            {
                return ExecParamData.ExecTiming;
            }
            return (CardSkillDefine.SkillExecDelayTiming)exec_timing;
        }
    }
	
    public string skill_disc{ get; set; }
	public string SkillDiscription{ get{ return skill_disc; } }
	
	//外から使うやつ
	public SkillGrowData GetGrowData()
	{
		return SkillGrowData.GetSkillGrowData(skill_grow_id);
	}
	public int GetNeedPieceNum(int skillLevel)
	{
		// A missing need-piece table id resolves to the not-found record, whose null table makes
		// this return 50.
		return SkillNeedPieceMasterData.GetMasterData(SkillNeedPieceId).GetNeedPieceNum(skillLevel);
	}
}
