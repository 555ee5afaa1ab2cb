/*
 * Keeps special skill master records, each a skill ID, a kind and a list of effect values, in a
 * static table loaded by SetMasterRecords. GetMasterData finds a record by positive skill ID or
 * returns one with ID -1. GetSkillParam reads one effect value by position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial struct SpecialSkillMasterData
{
	public SpecialSkillMasterData(int skillId, AppDefine.SpecialSkillKind skillKind, int[] effectParam)
	{
		this.skill_id = skillId;
		this.skill_kind = (int)skillKind;
		// Copies effectParam into a new list; a null array throws ArgumentNullException.
		this.skill_effect_param = new List<int> (effectParam);
	}
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.SpecialSkillMasterData);

	public static List<SpecialSkillMasterData> DataList{ get{ return (List<SpecialSkillMasterData>)m_Table.DataList; } }
	public static int DataMax{ get{ return m_Table.DataMax; } }

	/// <summary>
	/// マスターリストのセット
	/// </summary>
	/// <param name="data">Data.</param>
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<SpecialSkillMasterData>().ToList());
	}
	
	/// <summary>
	/// ID指定でスペシャルスキルマスターデータの取得
	/// </summary>
	/// <returns>マスターデータ.</returns>
	public static SpecialSkillMasterData GetMasterData(int skillId)
	{
		var list = DataList;
		if(list != null && skillId > 0)
		{
			for( int i = 0, size = list.Count; i < size; i++)
			{
				if(list[i].SkillId == skillId)
				{
					return list[i];
				}
			}
		}
		var data_ = new SpecialSkillMasterData();
		data_.skill_id = -1;
		return data_;
	}
}

//--------------------------------------
// プロパティ
//--------------------------------------
public partial struct SpecialSkillMasterData
{
	public int skill_id { get; set; } // スキルID
	public int SkillId{ get{ return this.skill_id; } }
	
	public int skill_kind { get; set; } // スペシャルスキルの種類
	public AppDefine.SpecialSkillKind SkillKind{ get{ return (AppDefine.SpecialSkillKind)this.skill_kind; } }
		
	public List<int> skill_effect_param { get; set; } // スキルの効果リスト
	/// <summary>
	/// Unlike GetSkillParam, this hands out the stored list itself, and it is null on the not-found
	/// record.
	/// </summary>
	public List<int> SkillEffectParam{ get{ return this.skill_effect_param; } }

	/// <summary>
	/// スペシャルスキルのパラメーター取得
	/// </summary>
	/// <param name="index">Index.</param>
	public int GetSkillParam(int index)
	{
		if (this.skill_effect_param == null)
		{
			return 0;
		}
		
		// 指定された配列番号がスペシャルスキルリストの範囲内かどうか
		if (index < 0 || this.skill_effect_param.Count <= index)
		{
			return 0;
		}
		return this.skill_effect_param[index];
	}
}
