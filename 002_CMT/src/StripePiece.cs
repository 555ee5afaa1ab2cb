/*
 * A special piece of kind Stripe whose deletion always plays the line-delete effect and which can
 * be fired by touch through ForceExecuteBomb. An optional line animator mirrors alpha, layer and
 * pool Push/Pop after the base handling.
 */
using UnityEngine;

public class StripePiece : SpecialPiece
{
	[SerializeField]
	private PieceWaitAnimator m_LineAnimator;


	protected override void InitializeStatus()
	{
		base.InitializeStatus();
		m_kind = PuzzleSetting.BoardBitType.Stripe;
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

	/// <summary>
	/// 削除エフェクト作成
	/// </summary>
	protected override PieceDeleteAnimator CreateDeleteAnimation(PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece)
	{
		// The delete kind is ignored; every deletion uses LineDelete.
		return CreateDeleteAnimation(PieceEffectPrefabList.Ids.LineDelete);
	}

	/// <summary>
	/// 消去
	/// </summary>
	protected override void DeletePiece(int convergeTargetIndex = -1, PuzzleSetting.ObjectDeleteKind kindOfDeletedPiece = PuzzleSetting.ObjectDeleteKind.None)
	{
		// Every deletion goes through the three-argument overload with true.
		DeletePiece(convergeTargetIndex, kindOfDeletedPiece, true);
	}

	/// <summary>
	/// 強制的にボム発動(ボムでなくても発動)
	/// </summary>
	public override bool ForceExecuteBomb(bool isCheck = false)
	{
		// With isCheck set the piece only reports that it can fire; true is returned in both
		// cases.
		if (isCheck == false)
		{
			// タッチでの発動
			DeletePiece(-1, PuzzleSetting.ObjectDeleteKind.LineBomb);
		}

		return true;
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
