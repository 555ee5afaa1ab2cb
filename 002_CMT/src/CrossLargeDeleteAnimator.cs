/*
 * Widens the cross to twelve rays: vertical rays start from x offsets -1, 0 and 1, and horizontal
 * rays start from y offsets -1, 0 and 1, around the piece's grid point.
 */
using UnityEngine;
using Animator = UnityEngine.Animator;

public class CrossLargeDeleteAnimator : CrossDeleteAnimator
{
	// Token: 0x0600064D RID: 1613 RVA: 0x0003C5A4 File Offset: 0x0003A9A4
	protected override void AddDeleteLineData()
	{
		Vector2 point = new Vector2((float)PuzzlePointData.GetLineX(this.m_PieceIndex), (float)PuzzlePointData.GetLineY(this.m_PieceIndex));
		Vector2 offset = new Vector2(-1f, 0f);
		Vector2 offset2 = new Vector2(0f, -1f);
		for (int i = 0; i < 3; i++)
		{
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(0f, -1f), point, offset));
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(0f, 1f), point, offset));
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(-1f, 0f), point, offset2));
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(1f, 0f), point, offset2));
			// After each pass both offsets move one cell, so offset.x and offset2.y take the
			// values -1, 0 and 1 in turn.
			offset.x += 1f;
			offset2.y += 1f;
		}
	}
}
