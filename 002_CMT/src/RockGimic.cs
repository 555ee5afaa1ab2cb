/*
 * Defines a rock obstacle on the puzzle board that cannot be overlapped, can be destroyed, and
 * takes no pass-through damage from line attacks. Bombs and skills always damage it, while a match
 * next to it damages it only once its life is 1 or less. Each hit that the base DamageSelf accepts
 * adds rock score, records the break mission and plays the delete animation for the life that
 * remains. The sprite variant is taken from life minus LifeBase, and SetLife replays Idle so the
 * look follows the new life.
 */
using UnityEngine;

// 仕様_初期
public class RockGimic : BaseGimic
{
	//-------------------------------------------
	// プロパティ
	//-------------------------------------------
	/// <summary>
	/// 重なる事が出来るギミックかどうか（個別ギミック毎に返す値を設定）
	/// </summary>
	public override bool TransparentGimic { get { return false; } }

	/// <summary>
	/// 消去可能がギミックかどうか（個別ギミック毎に返す値を設定）
	/// </summary>
	public override bool DeletableGimic { get { return true; } }

	/// <summary>
	/// ライン攻撃巻き込みを受けられるどうか（個別ギミック毎に返す値を設定）
	/// </summary>
	public override bool IsPossibleThroughLineBomb { get { return false; } }

	//-------------------------------------------
	// メソッド
	//-------------------------------------------
	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		base.Initialize(index, bit, boardInfo);

		m_gimicKind = Kind.Rock;

		SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Rock);
	}

	/// <summary>
	/// アニメーションデータを取得
	/// </summary>
	/// <param name="animationName">アニメーション名</param>
	/// <returns>アニメーションデータ</returns>
	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		// The variant index is m_life minus LifeBase, so the sprite changes as the rock loses
		// life; with life 3 and a LifeBase of 1, variant 2 is requested.
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(PuzzleSetting.BoardBitType.Rock, m_life - LifeBase, animationName);
	}

	/// <summary>
	/// 生成アニメーション作成
	/// </summary>
	/// <returns>生成アニメーション</returns>
	protected override PieceGenerateAnime CreateGenerateAnimation()
	{
		// Rocks generated onto the board use the InfinitePuzzleAttack effect as their appearance
		// animation.
		return CreateGenerateAnimation(PieceEffectPrefabList.Ids.InfinitePuzzleAttack);
	}

	/// <summary>
	/// 消去アニメーション作成
	/// </summary>
	/// <returns>消去アニメーション</returns>
	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.RockDelete);
	}

	//-------------------------------------------
	// ダメージ処理
	//-------------------------------------------
	/// <summary>
	/// ライン攻撃、爆弾の巻き込みダメージを常にかける物はここに記述する
	/// ※通常ライン攻撃を受けないギミックはそのギミック内でオーバーライドして受けられるように記述する
	/// </summary>
	/// <param name="execId">実行したコインボーナスのid</param>
	/// <param name="kindOfDamagedPiece">被ダメージの理由</param>
	public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		DamageSelf();
	}

	/// <summary>
	/// スキルによるダメージ
	/// </summary>
	public override void OnDamagedBySkill()
	{
		DamageSelf();
	}

	/// <summary>
	/// 一致時毎の処理
	/// </summary>
	/// <param name="matchId">マッチid</param>
	/// <param name="matchIndex">マッチした時の揃ったピースの数</param>
	/// <param name="matchDir">このマスから見て揃っているピースがどこにあるか</param>
	/// <param name="color">マッチした揃ったピースの色</param>
	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
	{
		// A neighboring match only removes the rock's last point of life; with life 2 or more the
		// match does nothing, so bombs or skills must wear it down first.
		if (m_life > 1)
		{
			return;
		}

		DamageSelf();
	}
	
	/// <summary>
	/// 自分にダメージを与える
	/// </summary>
	/// <param name="damage">ダメージ量</param>
	/// <returns>ダメージを受けたかを返す</returns>
	protected override bool DamageSelf(int damage = 1)
	{
		// When the base refuses the damage, the score, the mission record and the animation below
		// are all skipped and false is returned.
		if (!base.DamageSelf(damage))
		{
			return false;
		}

		// スコア
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().AddScore(GetIndex, ScoreUtils.ScorePointKind.Rock, 1, false);

		// ミッション記録
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateBreakMission(GetIndex, 119, m_life - 1, 1);

		// The delete animation is chosen from the life left after this hit.
		PlayAnimationForDelete(m_life, false);
		
		return true;
	}

	//-------------------------------------------
	// 演出
	//-------------------------------------------
	/// <summary>
	/// 強制削除されるときの演出
	/// </summary>
	public override void ForcedDelete()
	{
		// A forced removal first reports a target error to the UI.
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().TargetErrorByForceDelete();

		// The end-of-delete handling is called directly, so no delete animation plays.
		OnEndAnimationForDelete();
	}

	//-------------------------------------------
	// プライベートメンバ
	//-------------------------------------------
	/// <summary>
	/// ライフを設定する
	/// </summary>
	/// <remarks>
	/// ペアギミックの見た目等を合わせるためのメソッド
	/// </remarks>
	/// <param name="life">ライフ</param>
	protected override void SetLife(int life)
	{
		// After the base stores the new life, Idle is replayed so GetAnimationData picks the
		// sprite that matches that life.
		base.SetLife(life);

		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}
}
