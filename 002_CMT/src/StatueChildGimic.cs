/*
 * Defines a floor tile tied to a statue gimmick that can sit under a piece and be cleared while a
 * piece is on it. OnMatched, bombs and skills, whether they hit this tile or the piece above it,
 * all go through DamageSelf, which adds statue score and plays the delete animation. When the
 * delete animation ends with life at 0 or below, the tile reports its index to StatueGimic so the
 * parent statue takes damage. Forced deletion also goes through StatueGimic static methods, keyed
 * by this tile's index.
 */
using UnityEngine;

// 仕様_初期
public class StatueChildGimic : BaseGimic
{
	//-------------------------------------------
	// プロパティ
	//-------------------------------------------
	/// <summary>
	/// ライフの減算値
	/// </summary>
	protected override int LifeBase
	{
		get
		{
			// StatueFloor1 subtracts 1 from life, and every other bit type, StatueFloor2 included,
			// subtracts 2.
			if (m_gimicBit == PuzzleSetting.BoardBitType.StatueFloor1)
			{
				return 1;
			}

			return 2;
		}
	}

	/// <summary>
	/// 重なる事が出来るギミックかどうか（個別ギミック毎に返す値を設定）
	/// </summary>
	public override bool TransparentGimic { get { return true; } }

	/// <summary>
	/// ピースの上で消去可能がギミックかどうか（個別ギミック毎に返す値を設定）
	/// </summary>
	public override bool DeletableOnPieceGimic { get { return true; } }

	//-------------------------------------------
	// メソッド
	//-------------------------------------------
	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		base.Initialize(index, bit, boardInfo);

		// The tile registers as the Grass kind and uses the Grass sorting layer rather than a
		// statue-specific one.
		m_gimicKind = Kind.Grass;

		SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Grass);
	}

	/// <summary>
	/// アニメーションデータを取得
	/// </summary>
	/// <param name="animationName">アニメーション名</param>
	/// <returns>アニメーションデータ</returns>
	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		// The lookup takes both floor bit types and the raw m_life, not m_life minus LifeBase as
		// RockGimic does.
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.CheckGimicBitAndGetData(
			PuzzleSetting.BoardBitType.StatueFloor1, PuzzleSetting.BoardBitType.StatueFloor2,
			m_life, animationName);
	}

	/// <summary>
	/// 消去アニメーション作成
	/// </summary>
	/// <returns>消去アニメーション</returns>
	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.StatueFloorDelete);
	}

	//-------------------------------------------
	// ダメージ処理
	//-------------------------------------------
	/// <summary>
	/// マッチキャンセルを発生したときの演出
	/// </summary>
	public override void OnMatched()
	{
		// Every OnMatched call deals one point of damage, with no color check.
		DamageSelf();
	}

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
	/// ピースを巻き込んだライン攻撃、爆弾が発生したときのダメージ
	/// </summary>
	/// <param name="execId">実行したコインボーナスのid</param>
	/// <param name="kindOfDamagedPiece">被ダメージの理由</param>
	public override void OnPieceDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// A bomb or line attack that hits the piece on top also damages this tile, since it can be
		// cleared beneath a piece.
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
	/// ピースへのスキルによるダメージ
	/// </summary>
	public override void OnPieceDamagedBySkill()
	{
		// A skill aimed at the piece on top likewise damages this tile.
		DamageSelf();
	}

	/// <summary>
	/// 自分にダメージを与える
	/// </summary>
	/// <param name="damage">ダメージ量</param>
	/// <returns>ダメージを受けたかを返す</returns>
	protected override bool DamageSelf(int damage = 1)
	{
		if (!base.DamageSelf(damage))
		{
			return false;
		}

		// Statue score is added through m_boardManager only after the base has accepted the hit.
		m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.Statue, 1, false);

		PlayAnimationForDelete(m_life, false);

		return true;
	}

	/// <summary>
	/// 消去演出が終了した時、演出に使われている情報の削除
	/// </summary>
	protected override void OnEndAnimationForDelete()
	{
		// ライフが0以下の場合は親にもダメージを与える
		if (m_life <= 0)
		{
			// Parent damage waits until the delete animation has ended and applies only when life
			// is 0 or below; a tile with life left just finishes its animation.
			StatueGimic.DamagedFromChildren(GetIndex);
		}

		base.OnEndAnimationForDelete();
	}

	//-------------------------------------------
	// 演出
	//-------------------------------------------
	/// <summary>
	/// 強制削除されるときの演出
	/// </summary>
	public override void ForcedDelete()
	{
		// The UI target error is raised only when StatueGimic still reports children at this
		// index; the forced delete is passed to StatueGimic either way.
		if (StatueGimic.IsAnyChildren(GetIndex))
		{
			SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().TargetErrorByForceDelete();
		}

		StatueGimic.ForcedDeleteFromChildren(GetIndex);

		// This calls the same end-of-delete handler, so when m_life is 0 or below the parent also
		// receives DamagedFromChildren.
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
		base.SetLife(life);

		// Idle is replayed so that the sprite chosen from m_life matches the new life.
		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}
}
