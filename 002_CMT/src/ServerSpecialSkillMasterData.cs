/*
 * Describes one special skill row. On load, SetMasterRecords clears SpecialSkillManager and hands
 * it every row, so the manager holds only the latest load. ConvertJsonToValues turns the per-level
 * effect JSON into an array indexed by level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Data;
using MiniJSON;

/// <summary>
/// スペシャルスキルマスターデータ
/// </summary>
public class ServerSpecialSkillMasterData
{
	public ServerSpecialSkillMasterData()
	{
		;
	}

	public static void SetMasterRecords( IList data )
	{
		// A null list leaves the manager's current data untouched.
		if(data == null)
		{
			return;
		}
		SpecialSkillManager.GetInstance().ClearData();

		List<ServerSpecialSkillMasterData> skills = data.Cast<ServerSpecialSkillMasterData>().ToList();
		foreach(var skill in skills)
		{
			SpecialSkillManager.GetInstance().AddData(skill);
		}
	}

	/// <summary>
	/// ID
	/// </summary>
	public int id { get; set; }
	
	/// <summary>
	/// イベントID
	/// </summary>
	public int event_id { get; set; }

	/// <summary>
	/// スペシャルスキルを装備するカードのマスターデータID
	/// </summary>
	public int chara_id { get; set; }
	
	/// <summary>
	/// スペシャルスキルの種別
	/// </summary>
	public int type { get; set; }

	/// <summary>
	/// スキルの種類
	/// </summary>
	public AppDefine.SpecialSkillKind SkillKind
	{
		get { return (AppDefine.SpecialSkillKind)type; }
	}

	/// <summary>
	/// 効果値（複数レベル存在する場合はJSON形式）
	/// </summary>
	public string effect_json { get; set; }

	/// <summary>
	/// 効果値（JSONが無い場合に使用）
	/// </summary>
	public int effect_value { get; set; }

	/// <summary>
	/// Jsonの情報をパースして、配列に格納して返却する.
	/// </summary>
	/// <returns>配列</returns>
	public float[] ConvertJsonToValues()
	{
		if(string.IsNullOrEmpty(effect_json))
		{
			return null;
		}

		var lDictOrig = (Dictionary<string,object>)Json.Deserialize(effect_json);

		if(lDictOrig == null 
		   || lDictOrig.Count <= 0)
		{
			return null;
		}

		int lMax = lDictOrig.Count;
		float[] lEffectSkillValues = new float[lMax];
		foreach (var lKeyValuePair in lDictOrig)
		{
			int lKeyIndex;
			if(!int.TryParse(lKeyValuePair.Key, out lKeyIndex))
			{
				continue;
			}
			// Keys are 1-based levels, and only keys from 1 up to the entry count are used. For
			// example, {"1":10,"3":20} gives an array of length 2; key 3 is dropped, so the result
			// is [10, 0].
			if(lKeyIndex > lMax || lKeyIndex <= 0){
				continue;
			}
			lEffectSkillValues[lKeyIndex - 1] = Convert.ToSingle(lKeyValuePair.Value);
		}

		return lEffectSkillValues;
	}
}
