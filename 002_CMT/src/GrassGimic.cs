/// <summary>
/// 草ギミック.
/// </summary>
public class GrassGimic : BaseGimic
{
	/// <summary>
	/// ライフ数の初期値(表示用).
	/// </summary>
	protected override int LifeBase
	{
		get
		{
			// Grass1 starts with 1 life and any other bit with 2.
			return (m_gimicBit == PuzzleSetting.BoardBitType.Grass1) ? 1 : 2;
		}
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		base.Initialize(index, bit, boardInfo);
		m_gimicKind = Kind.Grass;
		SetSortingLayerOnBoard( PuzzleSetting.SortingOrderOnBoard.Grass );
	}
	
	/// <summary>
	/// 透明ギミック判定.
	/// </summary>
	public override bool TransparentGimic
	{
		get
		{
			return true;
		}
	}


	/// <summary>
	/// ギミック重なり中のピース削除可能判定.
	/// </summary>
	public override bool DeletableOnPieceGimic
	{
		get
		{
			return true;
		}
	}

	/// <summary>
	/// アニメーションデータを取得.
	/// </summary>
	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		// The sprite is chosen from the two grass bits and the current life, so it changes as life
		// drops.
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.CheckGimicBitAndGetData(PuzzleSetting.BoardBitType.Grass1, PuzzleSetting.BoardBitType.Grass2, m_life, animationName);
	}

	/// <summary>
	/// 削除時アニメーションを生成する、必要であればオーバーライドで実装する.
	/// </summary>
	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.GrassDelete);
	}

	/// <summary>
	/// マッチをしたときのイベント.
	/// </summary>
	public override void OnMatched()
	{
		// Unlike leaves, grass is damaged by a match on its own cell and by bombs or skills
		// hitting the piece on top of it.
		DamageSelf();
	}

	/// <summary>
	/// 爆発でダメージを受けた場合のイベント.
	/// </summary>
	public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		DamageSelf();
	}
	
	/// <summary>
	/// バトルスキルでダメージを受けた場合のイベント.
	/// </summary>
	public override void OnDamagedBySkill()
	{
		DamageSelf();
	}

    /// <summary>
    /// ピースの爆発でダメージを受けた場合のイベント.
    /// </summary>
    public override void OnPieceDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
    {
        DamageSelf();
    }

    /// <summary>
    /// ピースのバトルスキルでダメージを受けた場合のイベント.
    /// </summary>
    public override void OnPieceDamagedBySkill()
    {
        DamageSelf();
    }

    /// <summary>
    /// ダメージを受ける.
    /// </summary>
    protected override bool DamageSelf(int damage = 1)
	{
		if (!base.DamageSelf(damage))
		{
			return false;
		}

		// スコア登録
		SingletonMonoBehaviour<PuzzleBoardManager>.GetInstance().AddScore(GetIndex, ScoreUtils.ScorePointKind.Grass, 1, false);

        // The final hit reports the RequiredGrass mission. A partial hit reports RequiredGrass2
        // with life minus one. Example: a 2-life grass hit once has life 1 and reports 0 to
        // RequiredGrass2. The next hit brings life to 0 and reports RequiredGrass.
        if (m_life <= 0)
        {
            // ミッション進捗更新
            SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateBreakMission(GetIndex, MissionData.MissionType.RequiredGrass, 1);
        }
        else
        {
            SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateBreakMission(GetIndex, MissionData.MissionType.RequiredGrass2, m_life - 1, 1);        //既に-1されている

        }

        // 削除
        PlayAnimationForDelete(m_life, false);

		return true;
	}

	/// <summary>
	/// 強制消去.
	/// </summary>
	public override void ForcedDelete()
	{
		// 任務のたくさん削除をやってるとチェック不足でエラーになるため対象エラー扱いで進行不能を抜ける
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().TargetErrorByForceDelete();

		// Ends the delete step directly, with no damage, score or mission update.
		OnEndAnimationForDelete();
	}

	/// <summary>
	/// ライフ数をセット.
	/// </summary>
	protected override void SetLife(int life)
	{
		base.SetLife(life);

		// 待機アニメーション再生
		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}
}
