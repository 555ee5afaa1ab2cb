// 仕様_コラボ
public class QuestionBoxGimic : BaseBindGimic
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

	//-------------------------------------------
	// メソッド
	//-------------------------------------------
	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		// Base initialization runs first; the kind, color and sorting layer are then set for this
		// box before Idle plays.
		base.Initialize(index, bit, boardInfo);

		m_gimicKind = Kind.QuestionBox;
		// The box color comes from which of the seven box bit types it was placed as, and
		// OnMatchedAdjacentPiece compares matched colors against it.
		m_pieceColor = GetParseColor(bit);

		SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.QuestionBox);
		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}

	public BasePiece.PieceColor GetParseColor(PuzzleSetting.BoardBitType bit)
	{
		// Boxes 1 to 6 map in order onto colors 0 to 5, so QuestionBox3 gives Color_2;
		// QuestionBox7 gives NoMatch, which OnMatchedAdjacentPiece treats as accepting any color.
		switch (bit)
		{
			case PuzzleSetting.BoardBitType.QuestionBox1: return BasePiece.PieceColor.Color_0;
			case PuzzleSetting.BoardBitType.QuestionBox2: return BasePiece.PieceColor.Color_1;
			case PuzzleSetting.BoardBitType.QuestionBox3: return BasePiece.PieceColor.Color_2;
			case PuzzleSetting.BoardBitType.QuestionBox4: return BasePiece.PieceColor.Color_3;
			case PuzzleSetting.BoardBitType.QuestionBox5: return BasePiece.PieceColor.Color_4;
			case PuzzleSetting.BoardBitType.QuestionBox6: return BasePiece.PieceColor.Color_5;
			case PuzzleSetting.BoardBitType.QuestionBox7: return BasePiece.PieceColor.NoMatch;
		}

		// Any other bit type falls back to Color_0 rather than Error.
		return BasePiece.PieceColor.Color_0;
	}

	/// <summary>
	/// アニメーションデータを取得
	/// </summary>
	/// <param name="animationName">アニメーション名</param>
	/// <returns>アニメーションデータ</returns>
	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		// The variant index is fixed at 0, so unlike RockGimic the look does not change with
		// remaining life.
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(m_gimicBit, 0, animationName);
	}

	/// <summary>
	/// 消去アニメーション作成
	/// </summary>
	/// <returns>消去アニメーション</returns>
	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.QuestionBoxDelete);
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
		// Bombs and line attacks damage the box whatever its color.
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
		// A match reported with the Error color is ignored.
		if (color == BasePiece.PieceColor.Error)
			return;

		// A box whose own color is Error never takes match damage.
		if (m_pieceColor == BasePiece.PieceColor.Error)
			return;

		// Damage applies only when the matched color equals the box color, or when the box is
		// NoMatch; a Color_1 box ignores a Color_2 match but is hit by a Color_1 match.
		if ((color != m_pieceColor)
		&& (m_pieceColor != BasePiece.PieceColor.NoMatch)
		)
			return;
		
		DamageSelf();
	}
	
	/// <summary>
	/// 自分にダメージを与える
	/// </summary>
	/// <param name="damage">ダメージ量</param>
	/// <returns>ダメージを受けたかを返す</returns>
	protected override bool DamageSelf(int damage = 1)
	{
		// Stock generation below runs only when the base accepts the hit; otherwise false tells
		// the caller nothing happened.
		if (!base.DamageSelf(damage))
		{
			return false;
		}

		// 貯蔵庫によるパネル生成
		m_boardManager.questionBoxGenerater.GenerateStock(GetIndex);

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
		// A forced removal reports a target error to the UI, then runs the end-of-delete handling
		// directly without playing an animation.
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().TargetErrorByForceDelete();

		OnEndAnimationForDelete();
	}
}
