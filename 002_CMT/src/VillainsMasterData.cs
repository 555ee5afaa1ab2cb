/*
 * Describes enemy characters. Each VillainsMasterData holds a card id, stage file names and a list
 * of VillainsAttackPattern. Each pattern applies within a level range every given number of turns,
 * with a per-level effect value. Records sit in a static MasterDataTable, and GetMasterData looks
 * one up by id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 敵キャラの攻撃パターンのマスターデータ構造体
/// </summary>
public struct VillainsAttackPattern
{
	public VillainsAttackPattern(AppDefine.VillainsAttackType type, int minLv, int maxLv, int turn, int[] effectValues)
	{
		attack_type = (int)type;
		min_level = minLv;
		max_level = maxLv;
		attack_turn = turn;

		// The array is copied into a new list; null stays null and makes GetAttackEffectValue fall
		// back to 1.
		if(effectValues != null) attack_effect_values = new List<int>(effectValues);
		else attack_effect_values = null;
	}

	/// <summary> 攻撃の種類 </summary>
	public int attack_type { get; set; }
	public AppDefine.VillainsAttackType AttackType { get { return (AppDefine.VillainsAttackType)attack_type; } }
	/// <summary> 適用最低レベル </summary>
	public int min_level { get; set; }
	/// <summary> 適用最高レベル </summary>
	public int max_level { get; set; }
	/// <summary> 何ターン毎にか </summary>
	public int attack_turn { get; set; }
	public int AttackTurn { get { return attack_turn; } }
	/// <summary>レベルに応じたパラメータ.ブロック削減数なら削除ブロック個数/それ以外は倍率、上昇ブロックは行数 </summary>
	public List<int> attack_effect_values { get; set; }
	
	// レベルに応じた攻撃が存在するか
	public bool IsEnableAttack(int level)
	{
		if(level < min_level) return false;
		// Both bounds are inclusive: with min 3 and max 5, levels 3, 4 and 5 return true.
		if(level > max_level) return false;
		return true;
	}
	// レベルに応じた攻撃のパラメータを取得
	public int GetAttackEffectValue(int level)
	{
		if(attack_effect_values == null)
			return 1;
		
		if(level <= 0 || level > attack_effect_values.Count)
			return 1;
		
		// Levels are 1-based: with values [2,4,6], level 2 returns 4, while level 0 or 4 returns
		// the default 1.
		return attack_effect_values[level - 1];
	}
}

/// <summary>
/// 敵キャラのマスターデータ構造体.
/// </summary>
public struct VillainsMasterData
{
	private static MasterDataTable m_Table = new MasterDataTable(MasterDataType.VillainsMasterData);
	
	public static List<VillainsMasterData> DataList{ get{ return (List<VillainsMasterData>)m_Table.DataList; } }
	public static int DataMax{ get{ return m_Table.DataMax; } }
	public static void SetMasterRecords(IList data)
	{
		m_Table.SetMasterList(data.Cast<VillainsMasterData>().ToList());
	}
	
	public static VillainsMasterData GetMasterData(int _id)
	{
		List<VillainsMasterData> list = DataList;
		// The search is linear and returns a copy of the first struct with that id; ids of 0 or
		// below are never searched.
		if(list != null && _id > 0)
		{
			for (int i = 0, iLen = list.Count; i < iLen; i++)
			{
				if(list[i].villains_id == _id)
				{
					return list[i];
				}
			}
		}
		
		// A miss gives a default struct with villains_id -1 and null lists, so callers check the
		// id rather than null.
		return new VillainsMasterData { villains_id = -1 };
	}

	public const int VILLAINS_MAX_LEVEL = 10;	// 悪キャラのレベルMax
	public const int VILLAINS_LEVEL_DOWN = 2;	// 玩具獲得で初期レベルからどれだけマイナスするか

	/// <summary> 敵キャラID </summary>
	public int villains_id { get; set; }
	public int VillainsId { get { return villains_id; } }
	
	/// <summary> 対応カードID </summary>
	public int card_id { get; set; }
	public int CardId { get { return card_id; } }

	/// <summary> ステージのリスト </summary>
	public List<string> stage_file_names { get; set; }
	public List<string> StageFileNames { get { return stage_file_names; } }

	/// <summary> 攻撃パターン </summary>
	public List<VillainsAttackPattern> attack_pattern { get; set; }
	public List<VillainsAttackPattern> AttackPattern { get { return attack_pattern; } }

	public VillainsMasterData(int _id, int cardId, string[] fileNames, VillainsAttackPattern[] patterns)
	{
		villains_id = _id;
		card_id = cardId;
		// fileNames and patterns must not be null, since the List constructor throws on null.
		stage_file_names = new List<string>(fileNames);
		attack_pattern = new List<VillainsAttackPattern>(patterns);
	}

	/// <summary>
	/// ステージのリストの中からランダムに一つ選びIndexを返します
	/// </summary>
	/// <returns></returns>
	public int GetRandomStage()
	{
		if(StageFileNames == null) return 1;
		if(StageFileNames.Count <= 0) return 1;
		
		// The random value is shifted by one so the result is a 1-based stage index; with no stage
		// list the method has already returned 1.
		int random = AppUtils.GetRandom(0,StageFileNames.Count);

		// Indexは１から、ランダムは０から始まる
		return random + 1;
	}
	
	/// <summary>
	/// 指定したindexのステージ名を取得する
	/// </summary>
	/// <returns></returns>
	public string GetStageName(int index)
	{
		if(StageFileNames == null) return string.Empty;
		// index is 0-based here, unlike the 1-based result of GetRandomStage: with three names, an
		// index of 3 gives an empty string.
		if(index < 0 || StageFileNames.Count <= index) return string.Empty;
		
		return StageFileNames[index];
	}
}
