/*
 * Implements a breakable box that never matches by colour and loses one hit point whenever an
 * adjacent match, bomb or skill reaches it while it is not bound. Hit points come from board data
 * and pick the sprite. Non-final hits only play the delete effect, and the hit that leaves hp at
 * zero deletes the box and reports a break-mission update.
 */
using UnityEngine;
using AltaviaExtensionMethod;

public class WoodenBoxPiece : BasePiece
{
	[SerializeField]
	private Sprite[] spriteDatas;

	private int hp;

	public override void Initialize(int index, BoardObjectData bit = null, PieceColor col = PieceColor.RandomColor)
	{
		base.Initialize(index,bit,col);
		// Set after the base call so the colour chosen there is replaced and the box never takes
		// part in colour matches.
		ThisPieceColor = PieceColor.NoMatch;
		hp = 0;
		if (bit != null)
		{
			// Without board data hp stays 0; with AddLife 2 the box takes 3 hits.
			hp = 1 + bit.AddLife;
		}
		SetHPSprite();
		m_replaceableObject = false;
		m_boundAnimator.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_kind = PuzzleSetting.BoardBitType.WoodenBox;
		m_category = PieceCategory.NoMatch;
	}

	protected override void SetBaseAlpha(float alpha)
	{
		base.SetBaseAlpha(alpha);
	}

	protected override void SetAlpha(float alpha)
	{
		base.SetAlpha(alpha);
	}

	public override void ChangeDefaultLayer()
	{
		base.ChangeDefaultLayer();
	}

	public override void ChangeLayer(CanvasOrderList.CanvasKind canvasKind)
	{
		base.ChangeLayer(canvasKind);
	}

	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.WoodenBoxDelete);
	}

	protected override SpriteAnimeData GetAnimationData(PieceAnimeData.Kind animationName)
	{
		return null;
	}

	/// <summary>
	/// Left empty because the box cannot be matched itself; damage arrives only through the
	/// handlers below.
	/// </summary>
	public override void OnMatched(int convergeTargetIndex = -1)
	{
	}

	public override void OnMatchedAdjacentPiece(int matchId, int matchIndex, AppUtils.Direction matchDir)
	{
		if (!IsBind && IsFirstHpZero())
		{
			DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.Adjacent);
		}
	}

	public override bool OnDamagedByBomb(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDamagedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		if (!IsBind && IsFirstHpZero())
		{
			base.OnDamagedByBomb(convergeTargetIndex, kindOfDamagedPiece);
		}
		return false;
	}

	public override bool OnDamagedBySkill()
	{
		if (!IsBind && IsFirstHpZero())
		{
			base.OnDamagedBySkill();
		}
		return false;
	}

	/// <summary>
	/// Applies one point of damage and returns true only when this hit leaves hp at zero, so
	/// callers delete the box just once. A hit that leaves hp above zero plays the delete effect
	/// with no end callback, as a visual hit only.
	/// </summary>
	protected bool IsFirstHpZero()
	{
		if (!DamageSelf())
		{
			return false;
		}
		bool flag = hp.IsZeroUnder();
		if (!flag)
		{
			PieceDeleteAnimator pieceDeleteAnimator = CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind.Adjacent);
			if (pieceDeleteAnimator != null)
			{
				pieceDeleteAnimator.SetPlayInfo(this, base.GetSpTargetColor, base.GetIndex, null);
				pieceDeleteAnimator.Play(1f, 2f);
			}
		}
		return hp.IsZeroUnder();
	}

	/// <summary>
	/// Returns false without changing anything when hp is already at zero or the piece is being
	/// deleted. Damage is raised to at least 1 and hp is floored at 0, e.g. hp 2 with damage 5
	/// gives 0.
	/// </summary>
	protected bool DamageSelf(int damage = 1)
	{
		if (hp.IsZeroUnder())
		{
			return false;
		}
		if (IsDeleted)
		{
			return false;
		}
		damage = Mathf.Max(damage, 1);
		hp = Mathf.Max(hp - damage, 0);
		SetHPSprite();
		return true;
	}

	protected override void TargetErrorByForcedDelete()
	{
		PuzzleUIManager.GetInstance().TargetErrorByForceDelete();
		OnEndAnimationForDelete();
	}

	public override void NotificationDelete(int index = -1)
	{
		if (!m_IsCheckDeleteOn)
		{
			base.NotificationDelete(index);
			PuzzleUIManager.GetInstance().UpdateBreakMission(base.GetIndex, 23, 1);
		}
	}

	private void SetHPSprite()
	{
		// Clamped to the array: with 3 sprites, hp 3 and hp 5 use index 2, while hp 1 and hp 0
		// both use index 0.
		int num = Mathf.Clamp(hp - 1, 0, spriteDatas.Length - 1);
		PieceRenderer.SetSprite(spriteDatas[num], false);
	}

	protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
	}
}
