/*
 * A drop piece with an optional line animator that follows it: alpha, base alpha, layer changes
 * and pool Push/Pop are applied to the base piece first and then mirrored on the animator, which
 * is skipped when unassigned.
 */
using UnityEngine;

public class SnowmanPiece : DropPiece
{
	[SerializeField]
	private PieceWaitAnimator m_LineAnimator;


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
