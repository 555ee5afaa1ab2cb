/*
 * Runs a 2x2 pot obstacle from its lower left body cell; damage arrives directly or through the
 * three child cells. Each hit from a bomb or an adjacent match goes through one of the two
 * OnDamagedFromChildren overloads. These drop repeats of the same exec or match id within one
 * frame, take a life with DamageSelf, show a charge effect on the hit cell and call
 * OnEndChargeEffect. That call refreshes the stacked layers. Once life reaches zero it scores the
 * pot, updates the break mission and starts the delete animation, whose end removes the children.
 */
using UnityEngine;

/// <summary>
/// 2x2 の壺ギミックの本体(左下, Big1)。残り3マスは PotChildGimic で、受けたダメージを本体へ送る。
/// 1回の爆発・1回のマッチでは、何マスに当たってもライフは1つだけ減る。
/// </summary>
public abstract class PotGimic : BaseGimic
{
	/// <summary>
	/// 2x2 の中のマスの位置(本体は左下)
	/// </summary>
	public enum Position
	{
		BottomLeft,
		BottomRight,
		TopLeft,
		TopRight,
	}

	[SerializeField]
	protected BigObjectLayers m_PotLayers;		// ライフで重なる見た目

	/// <summary>
	/// The last exec and match ids are kept apart from each other, so a bomb and a match in the
	/// same frame each still take a life.
	/// </summary>
	private int m_LastExecId = -1;
	private int m_LastExecFrame = -1;
	private int m_LastMatchId = -1;
	private int m_LastMatchFrame = -1;

	protected override int LifeBase { get { return 3; } }
	public override bool TransparentGimic { get { return false; } }
	public override bool DeletableGimic { get { return true; } }

	/// <summary>
	/// 本体から見た子マスの位置
	/// </summary>
	public static int GetPositionIndex(int bodyIndex, Position position)
	{
		switch (position)
		{
		case Position.BottomRight: return PuzzlePointData.ShiftBoardIndex(bodyIndex, 1, 0);
		case Position.TopLeft: return PuzzlePointData.ShiftBoardIndex(bodyIndex, 0, 1);
		case Position.TopRight: return PuzzlePointData.ShiftBoardIndex(bodyIndex, 1, 1);
		}
		return bodyIndex;
	}

	public override void Initialize(int index, PuzzleSetting.BoardBitType bit, BoardObjectData boardInfo)
	{
		m_LastExecId = -1;
		m_LastMatchId = -1;
		base.Initialize(index, bit, boardInfo);
		m_gimicKind = Kind.Big;
		SetSortingLayerOnBoard(PuzzleSetting.SortingOrderOnBoard.Big);
		if (m_PotLayers != null)
		{
			// The layers use the board sorting value for big objects, offset by 800 on the piece
			// area canvas.
			m_PotLayers.SetSortingOrder(CanvasOrderList.CanvasKind.PieceArea, 800 + (int)PuzzleSetting.SortingOrderOnBoard.Big);
		}
		PlayAnimation(GimicSpriteAnimeDataSet.Kind.Idle);
	}

	protected override SpriteAnimeData GetAnimationData(GimicSpriteAnimeDataSet.Kind animationName)
	{
		if (!SingletonMonoBehaviour<PuzzleAnimeDataList>.IsExist)
		{
			return null;
		}
		// Data is picked by damage taken, LifeMax - m_life, so each hit can switch to a more
		// broken look.
		return SingletonMonoBehaviour<PuzzleAnimeDataList>.GetInstance().Gimic.GetData(PuzzleSetting.BoardBitType.Big1, LifeMax - m_life, animationName);
	}

	protected override GimicDeleteAnimator CreateDeleteAnimation()
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.BigDelete);
	}

	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir, BasePiece.PieceColor color)
	{
		// The body's own hits count as coming from the BottomLeft cell.
		OnDamagedFromChildren(GetIndex, Position.BottomLeft, matchId, matchIndex, matchDir);
	}

	public override void OnDamagedByBomb(int execId, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		OnDamagedFromChildren(execId, GetIndex, Position.BottomLeft);
	}

	public override void OnDamagedBySkill()
	{
		// Skill damage has no repeat filter: every call takes a life when DamageSelf allows it.
		if (DamageSelf())
		{
			PlayDamageEffect(GetIndex);
			OnEndChargeEffect();
		}
	}

	/// <summary>
	/// 爆発のダメージ(子マスからも)。同じ爆発は1回だけ。
	/// </summary>
	public virtual void OnDamagedFromChildren(int execId, int childIndex, Position position)
	{
		int frame = Time.frameCount;
		// Example: bomb exec 7 hits the body and two children in one frame; the first call takes a
		// life and the other two return here. The same id in a later frame counts again, and a
		// negative id is never filtered.
		if (execId >= 0 && execId == m_LastExecId && frame == m_LastExecFrame)
		{
			return;
		}
		m_LastExecId = execId;
		m_LastExecFrame = frame;
		if (DamageSelf())
		{
			PlayDamageEffect(childIndex, GetChargeDirection(position, AppUtils.Direction.None));
			OnEndChargeEffect();
		}
	}

	/// <summary>
	/// 隣でのマッチのダメージ(子マスからも)。同じマッチは1回だけ。
	/// </summary>
	public virtual void OnDamagedFromChildren(int childIndex, Position position, int matchId, int matchIndex, AppUtils.Direction matchDir = AppUtils.Direction.None)
	{
		int frame = Time.frameCount;
		// Matches follow the same rule: one match touching several pot cells takes one life, and a
		// negative match id always counts.
		if (matchId >= 0 && matchId == m_LastMatchId && frame == m_LastMatchFrame)
		{
			return;
		}
		m_LastMatchId = matchId;
		m_LastMatchFrame = frame;
		if (DamageSelf())
		{
			PlayDamageEffect(childIndex, GetChargeDirection(position, matchDir));
			OnEndChargeEffect();
		}
	}

	/// <summary>
	/// 子マスの位置と、そこから見たマッチの向きからチャージ演出の向き
	/// </summary>
	private static PotCharge.Direction GetChargeDirection(Position position, AppUtils.Direction matchDir)
	{
		// The cell position picks the corner. A match from the outer side of that corner picks the
		// edge variant, and any other direction gives the plain corner. Example: TopLeft with Up
		// gives TopCenterLeft.
		switch (position)
		{
		case Position.TopLeft:
			if (matchDir == AppUtils.Direction.Up) return PotCharge.Direction.TopCenterLeft;
			if (matchDir == AppUtils.Direction.Left) return PotCharge.Direction.CenterTopLeft;
			return PotCharge.Direction.TopLeft;
		case Position.TopRight:
			if (matchDir == AppUtils.Direction.Up) return PotCharge.Direction.TopCenterRight;
			if (matchDir == AppUtils.Direction.Right) return PotCharge.Direction.CenterTopRight;
			return PotCharge.Direction.TopRight;
		case Position.BottomRight:
			if (matchDir == AppUtils.Direction.Down) return PotCharge.Direction.BottomCenterRight;
			if (matchDir == AppUtils.Direction.Right) return PotCharge.Direction.CenterBottomRight;
			return PotCharge.Direction.BottomRight;
		}
		// BottomLeft lands here, and so does any value not handled above.
		if (matchDir == AppUtils.Direction.Down) return PotCharge.Direction.BottomCenterLeft;
		if (matchDir == AppUtils.Direction.Left) return PotCharge.Direction.CenterBottomLeft;
		return PotCharge.Direction.BottomLeft;
	}

	protected void PlayDamageEffect(int index)
	{
		Position position = Position.BottomLeft;
		// Finds which pot cell the index is; an index outside the pot leaves BottomLeft.
		for (Position p = Position.BottomLeft; p <= Position.TopRight; p++)
		{
			if (GetPositionIndex(GetIndex, p) == index)
			{
				position = p;
			}
		}
		PlayDamageEffect(index, GetChargeDirection(position, AppUtils.Direction.None));
	}

	/// <summary>
	/// ダメージを受けたマスにチャージ演出を出す
	/// </summary>
	private void PlayDamageEffect(int index, PotCharge.Direction direction)
	{
		PotCharge charge = PuzzleEffectUtils.Create<PotCharge>(PieceEffectPrefabList.Ids.BigCharge, CanvasOrderList.CanvasKind.EffectFrontArea);
		if (charge == null)
		{
			return;
		}
		// Board positions are scaled by 0.01 to get local units.
		charge.transform.localPosition = PuzzlePointData.GetBoardPosition(index) * 0.01f;
		charge.Play(direction, 0, -1f, 1);
	}

	/// <summary>
	/// ダメージの後始末: 見た目を更新し、空になれば壊れる
	/// </summary>
	protected void OnEndChargeEffect()
	{
		UpdateView();
		// Returning while life remains, or once deleted, makes the score and the break mission
		// count only once.
		if (m_life > 0 || IsDeleted)
		{
			return;
		}
		m_boardManager.AddScore(GetIndex, ScoreUtils.ScorePointKind.ScorePot, 1, false);
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().UpdateBreakMission(GetIndex, (int)PuzzleSetting.BoardBitType.Big1, 1);
		PlayAnimationForDelete(m_life, true);
	}

	/// <summary>
	/// 減ったライフの分だけ重ねの見た目を出す(i 枚目はライフ LifeMax - i 以下で表示)
	/// </summary>
	protected override void UpdateView()
	{
		if (m_PotLayers == null)
		{
			return;
		}
		for (int i = 1; i < LifeMax; i++)
		{
			// Example with LifeMax 3: life 2 shows layer 1 only, and life 1 or 0 shows layers 1
			// and 2.
			m_PotLayers.SetActive(i, m_life <= LifeMax - i);
		}
	}

	protected override void OnEndAnimationForDelete()
	{
		// The loop starts after BottomLeft in enum order, so it visits only the three child cells.
		// The GetBody check skips big objects that belong to another pot.
		for (Position p = Position.BottomRight; p <= Position.TopRight; p++)
		{
			PotChildGimic child = m_boardManager.GetGimicOnBoard(GetPositionIndex(GetIndex, p), Kind.Big) as PotChildGimic;
			if (child != null && child.GetBody() == this)
			{
				child.OnDestroyedByBody();
			}
		}
		base.OnEndAnimationForDelete();
	}

	public override void ForcedDelete()
	{
		// Skips the delete animation, the score and the mission update, and goes straight to
		// removing the children and the end-of-delete step.
		SingletonMonoBehaviour<PuzzleUIManager>.GetInstance().TargetErrorByForceDelete();
		OnEndAnimationForDelete();
	}
}
