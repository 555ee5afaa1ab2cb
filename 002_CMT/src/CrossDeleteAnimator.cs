/*
 * Replaces the line setup of LinePieceDeleteAnimator with four rays from the piece's grid point,
 * one each way along both axes, so the cross clears along its row and its column.
 */
using UnityEngine;
using Animator = UnityEngine.Animator;

public class CrossDeleteAnimator : LinePieceDeleteAnimator
{
	// Token: 0x0600064B RID: 1611 RVA: 0x0003C4B4 File Offset: 0x0003A8B4
	protected override void AddDeleteLineData()
	{
		Vector2 point = new Vector2((float)PuzzlePointData.GetLineX(this.m_PieceIndex), (float)PuzzlePointData.GetLineY(this.m_PieceIndex));
		this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(0f, -1f), point));
		this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(0f, 1f), point));
		this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(-1f, 0f), point));
		this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(1f, 0f), point));
	}
}
