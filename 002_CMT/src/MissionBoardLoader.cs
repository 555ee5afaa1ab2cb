/*
 * Maps a clear condition to a mission board prefab path and loads that prefab through
 * ResourceManager. Multi has its own path. Every other condition indexes the path array by its
 * numeric value, and a value outside the array yields null.
 */
using UnityEngine;

/// <summary>
/// クリア判定リソースローダ.
/// </summary>
/// <remarks>
/// クリア条件パターンに応じたクリア判定プレハブを読み込む.<br/>
/// 共通化できない特殊なものに対応できるため.
/// </remarks>
public class MissionBoardLoader {
	/// <summary>
	/// クリア判定プレハブのパスリスト.
	/// </summary>
	/// <remarks>
	/// <para>クリア条件を追加した場合はここに追加されたプレハブのパスを追加すれば.
	/// 読み込みで対応できるようになる.</para>
	/// <para>クリア条件ごとの判定プレハブの詳細は PuzzleSetting.ClearCondition 参照.</para>
	/// </remarks>
	private static readonly string[] PREFAB_PATH = new string[] {
		"Prefabs/Mission/ScoreMissionBoard",	// PuzzleSetting.ClearCondition.ActionLimit
		"Prefabs/Mission/BreakMissionBoard",
		"Prefabs/Mission/DropMissionBoard",
		"Prefabs/Mission/OrderMissionBoard",
		"Prefabs/Mission/StatueMissionBoard",
	};

    private static readonly string PREFAB_PATH_MULTI = "Prefabs/Mission/MultiMissionBoard";

	/// <summary>
	/// リソースをとってきてオブジェクトを返すだけ.
	/// </summary>
	public static GameObject Load(PuzzleSetting.ClearCondition condition) {
        if(condition == PuzzleSetting.ClearCondition.Multi)
        {
            return ResourceManager.GetInstance().LoadPrefab(PREFAB_PATH_MULTI);
        }

		// The condition's byte value is used directly as the array index, so each path must sit at
		// the position of its enum value. For example, value 2 selects the third path.
		int arrayIndex = (byte)condition;
		if ( arrayIndex < 0 || arrayIndex >= PREFAB_PATH.Length ) {
			return null;
		}
		return ResourceManager.GetInstance().LoadPrefab( PREFAB_PATH[arrayIndex] );
	}
}
