/*
 * Implements a special piece that detonates once: the first deletion switches it from the None
 * trigger to Normal, spends its single life, and plays its wrap delete effect in its bomb colour.
 * A Large trigger comes from SynthesizeLargeBomb instead. After the effect ends, the piece goes
 * back to the board manager's cache once life reaches zero or special bombs are off; otherwise it
 * stays on the board. Alpha, layer and Push/Pop calls are mirrored onto the optional line
 * animator.
 */
using UnityEngine;

public class WrappingPiece : SpecialPiece
{
	private enum Trigger
	{
		None,
		Normal,
		Large
	}

	private enum BOMB_STEP
	{
		FETCH_AFFECTION,
		WAIT_ANIMATION,
		DETONATE,
		WAIT_KILL
	}

	public const int MAX_LIFE = 1;

	/// <summary>
	/// None until the bomb fires; any other value makes DeletePiece do nothing.
	/// </summary>
	private Trigger m_trigger;

	/// <summary>
	/// Captured at Initialize so the bomb effect can use the original colour after the piece is
	/// switched to NoMatch.
	/// </summary>
	private BasePiece.PieceColor m_bombColor;

	private int m_life = 1;

	[SerializeField]
	private PieceWaitAnimator m_LineAnimator;

	public override void Initialize(int index, BoardObjectData bit = null, BasePiece.PieceColor col = BasePiece.PieceColor.RandomColor)
	{
		base.Initialize(index,bit,col);
		m_trigger = Trigger.None;
		m_life = 1;
		m_bombColor = ThisPieceColor;
	}

	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_kind = PuzzleSetting.BoardBitType.Wrapping;
	}

	protected override void SetAlpha(float alpha)
	{
		base.SetAlpha(alpha);
		if (m_LineAnimator != null)
		{
			m_LineAnimator.SetAlpha(alpha);
		}
	}

	protected override void SetBaseAlpha(float alpha)
	{
		base.SetBaseAlpha(alpha);
		if (m_LineAnimator != null)
		{
			m_LineAnimator.SetBaseAlpha(alpha);
		}
	}

	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.WrapDelete);
	}

	protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		switch (m_trigger)
		{
		case Trigger.None:
			PlayDeleteSE(kindOfDeletedPiece);
			if (!base.NeutralizeBomb)
			{
				NotificationDelete(base.GetIndex);
			}
			BombTrigger(convergeTargetIndex, kindOfDeletedPiece);
			break;
		case Trigger.Normal:
		case Trigger.Large:
			break;
		}
	}

	/// <summary>
	/// With isCheck true this only reports that the piece can still fire; the Large case fires
	/// again only while life remains.
	/// </summary>
	public override bool ForceExecuteBomb(bool isCheck = false)
	{
		switch (m_trigger)
		{
		case Trigger.None:
		case Trigger.Normal:
			if (!isCheck)
			{
				BombTrigger(-1, PuzzleSetting.ObjectDeleteKind.None);
			}
			return true;
		case Trigger.Large:
			if (!isCheck && m_life > 0)
			{
				SynthesizeLargeBomb();
			}
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Setting m_neutralizeBomb first makes later calls return at once, so the bomb fires only
	/// once. The colour is set to m_bombColor while the animation is set up, then changed to
	/// NoMatch so the leftover piece is not matched.
	/// </summary>
	private void BombTrigger(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		if (!base.NeutralizeBomb)
		{
			m_neutralizeBomb = true;
			m_trigger = Trigger.Normal;
			m_life--;
			ChangePieceColor(m_bombColor);
			bool spDelete = kindOfDeletedPiece != PuzzleSetting.ObjectDeleteKind.None;
			PlayAnimationForDelete(spDelete, convergeTargetIndex, kindOfDeletedPiece);
			SetDrawState(true);
			SetHalfAlpha();
			ChangePieceColor(BasePiece.PieceColor.NoMatch);
		}
	}

	protected override void PlayAnimationForDelete(bool spDelete, int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None, bool disable = true)
	{
		float animeSpeed = 0f;
		animeSpeed = ((spDelete && !IsSpecialBombOff) ? 2f : 2f);
		IsDeleted = true;
		// With special bombs off the plain delete effect is used and no bomb visual is kept on the
		// board.
		if (IsSpecialBombOff)
		{
			if (kindOfDeletedPiece == PuzzleSetting.ObjectDeleteKind.Skill)
			{
				m_deleteAnimator = CreateDeleteAnimation(PieceEffectPrefabList.Ids.NormalDeleteBySkill);
			}
			else
			{
				m_deleteAnimator = CreateDeleteAnimation(PieceEffectPrefabList.Ids.NormalDelete);
			}
		}
		else
		{
			m_deleteAnimator = CreateDeleteAnimation(kindOfDeletedPiece);
			SetDrawState(true);
			SetHalfAlpha();
			ThisRenderer.SetLocalPosition(m_pointData.GetBoardPosition());
		}
		m_deleteAndCreateDisable = disable;
		m_kindOfDeletedPiece = kindOfDeletedPiece;
		if (m_deleteAnimator != null)
		{
			m_deleteAnimator.SetPlayInfo(this, base.GetSpTargetColor, convergeTargetIndex, OnEndAnimationForDelete);
			m_deleteAnimator.Play(1f, animeSpeed);
			return;
		}
		// Without an animator the deletion finishes through the OnDelayDelete coroutine instead of
		// the end callback.
		base.gameObject.SetActive(value: true);
		StartCoroutine("OnDelayDelete");
	}

	protected override void OnEndAnimationForDelete()
	{
		// With life 1, one BombTrigger leaves m_life at 0, so this runs CheckDeleteAndCreate and
		// the piece is cached below.
		if (IsDeleted && (m_life <= 0 || IsSpecialBombOff))
		{
			CheckDeleteAndCreate(m_kindOfDeletedPiece, m_deleteAndCreateDisable);
		}
		m_deleteAnimator = null;
		IsDeleted = false;
		if (m_boundAnimator != null)
		{
			m_boundAnimator.Stop();
		}
		if (m_life > 0 && !IsSpecialBombOff)
		{
			return;
		}
		OnEndBlink();
		SetDrawState(isDrawEnabled: false);
		m_boardManager.CashePiece(this);
	}

	public void SynthesizeLargeBomb()
	{
		m_trigger = Trigger.Large;
		m_life--;
		ChangePieceColor(m_bombColor);
		DeletePieceBySynthesize(PieceEffectPrefabList.Ids.WrapLargeDelete);
		SetDrawState(true);
		SetHalfAlpha();
		ChangePieceColor(BasePiece.PieceColor.NoMatch);
	}

	public override void OnEndAnimationForSynthesizeDelete()
	{
		// A Large synthesis with life left keeps the piece on the board instead of finishing the
		// base deletion.
		if (m_trigger == Trigger.Large && m_life > 0)
		{
			m_deleteAnimator = null;
			IsDeleted = false;
		}
		else
		{
			base.OnEndAnimationForSynthesizeDelete();
		}
	}

	public override void ChangeDefaultLayer()
	{
		base.ChangeDefaultLayer();
		if (m_LineAnimator != null)
		{
			m_LineAnimator.ChangeDefaultLayer();
		}
	}

	public override void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		base.ChangeLayer(canvasKind);
		if (m_LineAnimator != null)
		{
			m_LineAnimator.ChangeLayer(canvasKind);
		}
	}

	public override void Push()
	{
		base.Push();
		if (m_LineAnimator != null)
		{
			m_LineAnimator.Push();
		}
	}

	public override void Pop()
	{
		base.Pop();
		if (m_LineAnimator != null)
		{
			m_LineAnimator.Pop();
		}
	}
}
