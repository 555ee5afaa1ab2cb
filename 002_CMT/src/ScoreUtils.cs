using UnityEngine;

public class ScoreUtils
{
	/// <summary>
	/// 点数種別を指定
	/// </summary>
	public enum ScorePointKind : byte
	{
		/// <summary>
		/// マッチスコアの3マッチ
		/// </summary>
		ScoreMatch3 = 0,
		/// <summary>
		/// マッチスコアの4マッチ
		/// </summary>
		ScoreMatch4,
		/// <summary>
		/// マッチスコアの5マッチ
		/// </summary>
		ScoreMatch5,
		/// <summary>
		/// マッチスコアの6マッチ
		/// </summary>
		ScoreMatch6,
		/// <summary>
		/// マッチスコアのそれ以上
		/// </summary>
		ScoreMatchEx,
		/// <summary>
		/// スペシャルスコア
		/// </summary>
		ScoreSpecial,
		/// <summary>
		/// ドロップスコア
		/// </summary>
		ScoreDrop,
		/// <summary>
		/// 鉢破壊スコア
		/// </summary>
		ScorePot,
		/// <summary>
		/// 草破壊スコア
		/// </summary>
		ScoreGrass,
		/// <summary>
		/// 枯れ葉破壊スコア
		/// </summary>
		ScoreDryLeaves,
		/// <summary>
		/// チョコ破壊スコア
		/// </summary>
		ScoreChocolate,
		/// <summary>
		/// 岩破壊スコア
		/// </summary>
		ScoreRock,
		/// <summary>
		/// てんとう虫破壊スコア
		/// </summary>
		ScoreLadyBird,
		/// <summary>
		/// カイロ破壊スコア
		/// </summary>
		ScoreWarm,
		/// <summary>
		/// 爆弾破壊スコア
		/// </summary>
		ScoreBomb,
		/// <summary>
		/// オーダー色消費スコア
		/// </summary>
		ScoreOrderColor,
		/// <summary>
		/// オーダースペシャル消費スコア
		/// </summary>
		ScoreOrderSpecial,
		/// <summary>
		/// オーダー合成消費スコア
		/// </summary>
		ScoreOrderSynthesize,
		/// <summary>
		/// クリア時オーダー消化ボーナススコア
		/// </summary>
		ScoreBonusDeleteObject,
		/// <summary>
		/// クリア時ぶらさがりミッションボーナススコア
		/// </summary>
		ScoreBonusDrop,
		/// <summary>
		/// クリア時オーダーミッションボーナススコア
		/// </summary>
		ScoreBonusOrder,
		/// <summary>
		/// クレーン消化スコア
		/// </summary>
		ScorePiece,
		/// <summary>
		/// スキル実行スコア
		/// </summary>
		ScoreSkill,
		/// <summary>
		/// ターン追加スコア
		/// </summary>
		ScoreTurnPlus,
		/// <summary>
		/// Statue消化スコア
		/// </summary>
		ScoreStatue,

		/// <summary>
		/// 点数種別ID最大数
		/// </summary>
		Max,

		// 旧版の名前 (同じ値の別名なので点数表と Max はそのまま)
		AreaBomb		= ScoreSpecial,			// 範囲ボムで消えたコマ
		BOMB			= ScoreSpecial,			// 全消しで消えたコマ
		BombDamage		= ScoreBomb,			// カウントダウン爆弾の破壊
		BombSynthesize	= ScoreSpecial,			// スペシャル同士の合成
		ColorBomb		= ScoreSpecial,			// カラーボムで消えたコマ
		Drop			= ScoreDrop,
		DryLeaves		= ScoreDryLeaves,
		GimmicCrystalS	= ScoreStatue,			// 石像の完成
		Grass			= ScoreGrass,
		ItemNormal		= ScorePiece,			// アイテムで消えたコマ
		Mission			= ScoreOrderSpecial,	// スペシャルのオーダー
		Pair			= ScoreLadyBird,		// ペアのコマ(ちょう)
		RemoveGimic		= ScoreSkill,			// スキルで消えたギミック
		Rock			= ScoreRock,
		SHIFT_RUNTER	= ScoreSpecial,			// ラインボムが通ったマス
		Special			= ScoreLadyBird,		// ペアのコマ(てんとう虫)
		Statue			= ScoreStatue,			// 石像の1マス
		Synthesize		= ScoreOrderSynthesize,	// 合成のオーダー
		UserDelete		= ScoreOrderColor,		// 色のオーダー
		Warm			= ScoreWarm,
	}

	/// <summary>
	/// Maps match size to kind: 3 to ScoreMatch3, 6 to ScoreMatch6, and 7 or more to ScoreMatchEx;
	/// below 3 gives Max, which scores 0.
	/// </summary>
	public static ScorePointKind GetScorePointKindByMatchCount( int matchCount )
	{
		if( matchCount - 3 < 0 )
		{
			return ScorePointKind.Max;
		}

		int count = matchCount - 3;

		if( count > 4 )
		{
			count = 4;
		}

		// Relies on the first five enum values starting at 0 in match-size order.
		return (ScorePointKind)((byte)count);
	}

	public static ScorePointKind GetScorePointKindByGoalKind( PuzzleSetting.ClearCondition goalKind )
	{
		// Conditions other than the three listed fall back to the deletion bonus.
		ScorePointKind point = ScorePointKind.ScoreBonusDeleteObject;

		switch(goalKind)
		{
			case PuzzleSetting.ClearCondition.DeleteObject:
				point = ScorePointKind.ScoreBonusDeleteObject;
				break;
			case PuzzleSetting.ClearCondition.DropObject:
				point = ScorePointKind.ScoreBonusDrop;
				break;
			case PuzzleSetting.ClearCondition.Order:
				point = ScorePointKind.ScoreBonusOrder;
				break;
		}

		return point;
	}

	/// <summary>
	/// 配列スコアポイント
	/// </summary>
	private static readonly int[] SCORE_POINT_VALUE = 
	{
		/// <summary>
		/// マッチスコアの3マッチ
		/// </summary>
		60,
		/// <summary>
		/// マッチスコアの4マッチ
		/// </summary>
		120,
		/// <summary>
		/// マッチスコアの5マッチ
		/// </summary>
		200,
		/// <summary>
		/// マッチスコアの6マッチ
		/// </summary>
		240,
		/// <summary>
		/// マッチスコアのそれ以上
		/// </summary>
		40,
		/// <summary>
		/// スペシャルスコア
		/// </summary>
		60,
		/// <summary>
		/// ドロップスコア
		/// </summary>
		2000,
		/// <summary>
		/// 鉢破壊スコア
		/// </summary>
		3000,
		/// <summary>
		/// 草破壊スコア
		/// </summary>
		100,
		/// <summary>
		/// 枯れ葉破壊スコア
		/// </summary>
		400,
		/// <summary>
		/// チョコ破壊スコア
		/// </summary>
		20,
		/// <summary>
		/// 岩破壊スコア
		/// </summary>
		2000,
		/// <summary>
		/// てんとう虫破壊スコア
		/// </summary>
		2000,
		/// <summary>
		/// カイロ破壊スコア
		/// </summary>
		1000,
		/// <summary>
		/// 爆弾破壊スコア
		/// </summary>
		300,
		/// <summary>
		/// オーダー色消費スコア
		/// </summary>
		100,
		/// <summary>
		/// オーダースペシャル消費スコア
		/// </summary>
		100,
		/// <summary>
		/// オーダー合成消費スコア
		/// </summary>
		500,
		/// <summary>
		/// クリア時オーダー消化ボーナススコア
		/// </summary>
		100,
		/// <summary>
		/// クリア時ぶらさがりミッションボーナススコア
		/// </summary>
		300,
		/// <summary>
		/// クリア時オーダーミッションボーナススコア
		/// </summary>
		300,
		/// <summary>
		/// クレーン消化スコア
		/// </summary>
		20,
		/// <summary>
		/// スキル実行スコア
		/// </summary>
		20,
		/// <summary>
		/// ターン追加スコア
		/// </summary>
		0,
		/// <summary>
		/// Statue消化スコア
		/// </summary>
		1000,
	};

	/// <summary>
	/// コンボを追加して得点を計算します
	/// </summary>
	/// <param name="kind">点数種別</param>
	/// <param name="delnum">消したコマ数</param>
	/// <param name="isAddCombo">コンボを追加するか</param>
	/// <returns>得点</returns>
	public static int CalculateScore( ScorePointKind kind, int delnum, bool isAddCombo )
	{
		if(isAddCombo)
		{
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().AddCombo(1);
		}
		// Uses the combo count after any increment above, so the first combo already counts.
		return CalculateScore( kind, delnum, ComboView.Combo );
	}
	
	/// <summary>
	/// 得点を計算します
	/// </summary>
	/// <param name="kind">点数種別</param>
	/// <param name="delnum">消したコマ数</param>
	/// <param name="combo">コンボ数</param>
	/// <returns>得点</returns>
	public static int CalculateScore( ScorePointKind kind, int delnum, int combo )
	{
		// Guards the array index; GetScorePoint itself does not check the range.
		if( kind >= ScorePointKind.Max )
		{
			return 0;
		}
		
		int score = GetScorePoint( kind, delnum, combo );

		return score;
	}

	/// <summary>
	/// 得点を計算します
	/// コンボはスコアの計算に含まれていない点数
	/// </summary>
	/// <param name="kind">点数種別</param>
	/// <param name="delnum">消したコマ数</param>
	/// <param name="combo">コンボ数</param>
	/// <returns>得点</returns>
	public static int GetScorePoint( ScorePointKind kind, int delnum, int combo )
	{
		int score = 0;

		int calcPoint = SCORE_POINT_VALUE[(int)(byte)kind];

		switch( kind )
		{
		case ScorePointKind.ScoreMatch3:				/* マッチスコアの3マッチ */
		case ScorePointKind.ScoreMatch4:				/* マッチスコアの4マッチ */
		case ScorePointKind.ScoreMatch5:				/* マッチスコアの5マッチ */
		case ScorePointKind.ScoreMatch6:				/* マッチスコアの6マッチ */
			// Fixed points times combo, so a 4-match at combo 3 scores 120 × 3 = 360.
			score = calcPoint * combo;
			break;
		
		case ScorePointKind.ScoreMatchEx:				/* マッチスコアのそれ以上 */
			// Scales by pieces removed as well, so 8 pieces at combo 2 score 40 × 8 × 2 = 640.
			score = calcPoint * delnum * combo;
			break;

		case ScorePointKind.ScoreSpecial:				/* スペシャルスコア */
		case ScorePointKind.ScorePiece:					/* クレーン消化スコア */
		case ScorePointKind.ScoreSkill:					/* スキル実行スコア */
			score = calcPoint * delnum;
			break;
			
		default:
			score = calcPoint;
			break;
		}

		return score;
	}
}
