/*
 * Targets one random StonePlate1 cell and a set of random cells around it, all within a single
 * target group. AddExecuteTarget picks the center and has the base class set the area with
 * SetTargetAreaIndexes. It records the center as its own single-cell entry, then adds each cell
 * from SearchRandomTargetIndexes as a further single-cell entry. IsEnableTarget overrides the base
 * test for which cells in that area are accepted.
 */
using System.Collections.Generic;
using UnityEngine;

/////////////////////////////////////////////////////////////////////////////////
// スキル効果：086_ランダム岩盤指定(石板)周囲35マスを対象（他石板、石は対象外、指定マスに石板がなければスキル発動マスを優先）

////////////////////////////////////////
/// <summary>
/// スキル効果：086_ランダム岩盤指定(石板)周囲35マスを対象（他石板、石は対象外、指定マスに石板がなければスキル発動マスを優先）
/// </summary>
public class SkillExecuteTarget086 : SkillExecuteAreaInRandomTargetBase
{

	////////////////////
	/// <summary>
	/// コンストラクタ
	/// </summary>
	////////////////////
	public SkillExecuteTarget086()
		: base()
	{
	}

	////////////////////
	/// <summary>
	/// 個別初期化
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	protected override void InitExecuteTargetSub()
	{
		base.InitExecuteTargetSub();
		
		// Only one group is ever produced, whatever the timing.
		executeNum = 1;

	}

	////////////////////
	/// <summary>
	/// 発動対象を追加
	/// </summary>
	/// <returns>なし</returns>
	////////////////////
	public override void AddExecuteTarget()
	{
		isTargetError = false;
		if (executeTargetDatas.Count >= executeNum) {
			return;
		}

		List<int> areaCenterIndexes = SkillExecUtils.GetRandomGimicTargetCenterIndexes(PuzzleSetting.BoardBitType.StonePlate1, 1);
		// With no stone plate on the board there is no center, so the call fails with
		// isTargetError.
		if(areaCenterIndexes == null || areaCenterIndexes.Count <= 0)
		{
			isTargetError = true;
			return;
		}

		int targetCenterIndex = areaCenterIndexes[0];

		// The area is set from this center before the random search below runs.
		SetTargetAreaIndexes(targetCenterIndex);
		
		List<SkillTargetsData> newTarget = new List<SkillTargetsData>();
		
		SkillTargetsData newTargetData = new SkillTargetsData();
		newTargetData.SetCenter(targetCenterIndex);
		// The center is both the center and the only target of the first entry.
		newTargetData.AddTargetIndex(targetCenterIndex);

		areaCenterIndexes.Clear();
		areaCenterIndexes = null;


		newTarget.Add(newTargetData);
		
		// Each random pick becomes its own entry whose center and target are the same cell.
		List<int> choiceIndexes = SearchRandomTargetIndexes(m_RandomTargetNum);
		
		if(choiceIndexes != null)
		{
			for (int i = 0, maxI = choiceIndexes.Count; i < maxI; i++)
			{
				newTargetData = new SkillTargetsData();
				newTargetData.SetCenter(choiceIndexes[i]);
				newTargetData.AddTargetIndex(choiceIndexes[i]);

				newTarget.Add(newTargetData);

			}
		}

		// The group is stored without an error check; it always holds at least the center entry.
		executeTargetDatas.Add(newTarget.ToArray());
	}



	///////////////////
	/// <summary>
	/// 指定したインデックスが指定可能な範囲か判定
	/// </summary>
	//////////////////

	protected override bool IsEnableTarget(int index)
	{
		// The center already has its own entry, so it is rejected here.
		if (m_TargetAreaCenterIndex == index)
		{

			//中央マスの場合は後続処理不要のため抜けてしまおう
			return false;
		}


		//中央以外はギモック有無と選択しているピースの確認で処理しましょう
		BaseBoard chack = m_BoardManager.GetBoardByIndex(index);
		
		// An index with no board is not a target.
		if (chack == null)
		{
			return false;
		}
		
		// A deletable gimmick is enough even when the cell has no piece, so this test comes before
		// the piece checks.
		if (chack.DeletableGimic)
		{
			return true;
		}

		if (chack.Piece == null)
		{
			return false;
		}
		
		// Otherwise the cell counts only if its piece is deletable.
		return chack.Piece.DeletablePiece;
	}

	
}
