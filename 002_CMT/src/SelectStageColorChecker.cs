/*
 * Decides whether the selected stage's color and a piece color match the colors of the characters
 * in the team. Initialize copies the stage color from the current stage selection.
 * SetPlayableCharaColor stores the team color list and caches whether that list contains the stage
 * color. IsHitPieceColorForSkill needs both that cached result and a match for the piece color, so
 * it returns false until SetPlayableCharaColor has been called.
 */
using System.Collections.Generic;

/**
 * ステージの色情報との紐付けのチェックする
 */
public class SelectStageColorChecker : SingletonBase<SelectStageColorChecker> {
	private bool m_IsSameCharaAndStage = false;
	private int m_StageColorIndex = -1;
	private List<int> m_PlayableCharaColors = null;

	public static void Clear() {
		// Does nothing when no instance exists; otherwise it releases the instance and drops the
		// static reference.
		if (null == instance) {
			return;
		}
		Log.i( " SelectStageColorChecker Clear()", "red" );
		instance.Release();
		instance = null;
	}

	public int StageColorIndex { get { return m_StageColorIndex; } }

	/**
	 * 初期化
	 */
	protected override void Initialize() {
		m_StageColorIndex = SingletonBase<PuzzleStageSelectInfo>.GetInstance().SelectStageData.StageColor;
		m_IsSameCharaAndStage = false;
		m_PlayableCharaColors = null;
	}

	/**
	 * 解放
	 */
	public override void Release() {
		this.m_StageColorIndex = -1;

		m_IsSameCharaAndStage = false;
		m_PlayableCharaColors = null;
		base.Release();
	}

	/**
	 * 使用可能キャラクタの色をセットして同じならOK
	 * @param colors チームに入っているキャラクターの色リスト
	 */
	public void SetPlayableCharaColor(List<int> colors) {
		// The caller's list is kept by reference, so later edits to it affect piece checks but not
		// the cached stage match.
		m_PlayableCharaColors = colors;
		m_IsSameCharaAndStage = IsCharaContainsStageColor(colors);
	}

	/**
	 * 使用可能キャラクタにステージの色が含まれているかどうか
	 * @param colors チームに入っているキャラクターの色リスト
	 * @return bool
	 */
	public bool IsCharaContainsStageColor(List<int> colors) {
		return IsCharaContainsColor(this.StageColorIndex, colors);
	}

	/**
	 * 使用可能キャラクタにピースの色が含まれているかどうか
	 * @param pieceColor ピースの色
	 * @return
	 */
	public bool IsCharaContainsPieceColor(int pieceColor) {
		return IsCharaContainsPieceColor(pieceColor, m_PlayableCharaColors);
	}

	/**
	 * 使用可能キャラクタにピースの色が含まれているかどうか
	 * @param pieceColor ピースの色
	 * @param colors チームに入っているキャラクターの色リスト
	 * @return
	 */
	public bool IsCharaContainsPieceColor(int pieceColor, List<int> colors) {
		return IsCharaContainsColor(pieceColor, colors);
	}
	private bool IsCharaContainsColor(int color, List<int> charaColors) {

		// エラー時はバトルさせないという事にしておく
		if (0 > color) {
			return false;
		}
		if (null == charaColors) {
			return false;
		}

		for (int i = 0, iNum = charaColors.Count; i < iNum; ++i) {
			if (charaColors[i] == color) {
				return true;
			}
		}
		return false;
	}

	/**
	 * ピースの色でスキルが発動するかどうか
	 * @param pieceColor
	 * @return
	 */
	public bool IsHitPieceColorForSkill(int pieceColor) {
		if (false == m_IsSameCharaAndStage) { return false; }
		return IsCharaContainsPieceColor(pieceColor);
	}
}//public class SelectStageColorChecker : SingletonBase<SelectStageColorChecker>
