/*
 * Plays a normal delete effect on the given piece, then turns every normal piece of the target
 * color into a line piece, then damages the pieces a color bomb hits. SetPlayInfo prepares the
 * delete effect and Play starts it. The effect's end callback, OnSelfDeleteEnd, creates the
 * OnChangeColorLine enumerator, and UpdateAnimation advances it once per frame. The coroutine
 * launches one line animation per target and waits while m_LineTargetCount is above zero;
 * OnLineReached and OnChangeToLine lower that count as the lines land. SetPlayInfo must run before
 * Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorLineDeleteAnimator : PieceDeleteAnimator
{
	// Token: 0x170004C8 RID: 1224
	// (get) Token: 0x06000666 RID: 1638 RVA: 0x0003C94E File Offset: 0x0003AD4E
	protected override PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind => PuzzleSetting.ObjectDeleteKind.ColorBomb;

	// Token: 0x06000667 RID: 1639 RVA: 0x0003C954 File Offset: 0x0003AD54
	public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
	{
		base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);
		// The effect object is created once and reused by later calls until OnSelfDeleteEnd clears
		// the field.
		if (this.m_SelfDeleteAnimator == null)
		{
			GameObject gameObject = PuzzleAnimeDataList.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.NormalDelete);
			if (gameObject != null)
			{
				this.m_SelfDeleteAnimator = gameObject.GetComponent<PieceDeleteAnimator>();
				// An effect object without a PieceDeleteAnimator is destroyed, so the field stays
				// null and Play goes straight to OnSelfDeleteEnd.
				if (this.m_SelfDeleteAnimator == null)
				{
					UnityEngine.Object.Destroy(gameObject);
				}
				else
				{
					CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, gameObject.transform, false);
				}
			}
		}
		if (this.m_SelfDeleteAnimator != null)
		{
			// The effect gets no converge target (-1) and reports its end to OnSelfDeleteEnd, so
			// the color change starts only after it finishes.
			this.m_SelfDeleteAnimator.SetPlayInfo(piece, targetColor, -1, new Action(this.OnSelfDeleteEnd));
		}
	}

	// Token: 0x06000668 RID: 1640 RVA: 0x0003C9F0 File Offset: 0x0003ADF0
	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		// The loop count is forced to -1 whatever the caller passes; this run ends through
		// OnCallbackEnd at the end of OnChangeColorLine.
		loopCount = -1;
		base.Play(totalTime, playSpeed, loopCount, delayTime);
		if (this.m_SelfDeleteAnimator != null)
		{
			this.m_SelfDeleteAnimator.Play(1f, 2f, -1, 0f);
		}
		else
		{
			this.OnSelfDeleteEnd();
		}
	}

	// Token: 0x06000669 RID: 1641 RVA: 0x0003CA51 File Offset: 0x0003AE51
	public override void Stop()
	{
		base.Stop();
		// Dropping the enumerator halts the coroutine where it stands; pieces already reserved or
		// changed stay as they are.
		this.m_ChangeAndBombEnumerator = null;
	}

	// Token: 0x0600066A RID: 1642 RVA: 0x0003CA61 File Offset: 0x0003AE61
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// One MoveNext per frame, so each yield return null in OnChangeColorLine costs exactly one
		// frame.
		if (this.m_ChangeAndBombEnumerator != null && !this.m_ChangeAndBombEnumerator.MoveNext())
		{
			this.m_ChangeAndBombEnumerator = null;
		}
	}

	// Token: 0x0600066B RID: 1643 RVA: 0x0003CA82 File Offset: 0x0003AE82
	private void OnSelfDeleteEnd()
	{
		this.m_SelfDeleteAnimator = null;
		// Clearing the effect first means the next SetPlayInfo builds a fresh one.
		this.m_ChangeAndBombEnumerator = this.OnChangeColorLine();
	}

	// Token: 0x0600066C RID: 1644 RVA: 0x0003CA98 File Offset: 0x0003AE98
	private IEnumerator OnChangeColorLine()
	{
		this.m_LineTargetIndexes = this.m_boardManager.GetNormalColorPieceIndexes(this.m_PieceColor);
		this.m_LineTargetCount = 0;
		if (this.m_LineTargetIndexes != null)
		{
			this.m_LineTargetCount = this.m_LineTargetIndexes.Length;
		}
		// Line i carries index i, which is how OnLineReached(i) finds its target;
		// ReserveChangePiece marks the piece before its line arrives.
		for (int i = 0; i < this.m_LineTargetCount; i++)
		{
			BasePiece basePiece = this.m_boardManager.GetPieceByIndex(this.m_LineTargetIndexes[i]);
			if (basePiece != null)
			{
				basePiece.ReserveChangePiece();
			}
			ColorBombLineAnimator.CreateAndPlay(i, this.m_ViewPosition, PuzzlePointData.GetBoardPosition(this.m_LineTargetIndexes[i]), new Action<int>(this.OnLineReached));
		}
		// Waits until every target is either changed or found missing; with no targets the count
		// is 0 and no frame passes here.
		while (this.m_LineTargetCount > 0)
		{
			yield return null;
		}
		// After that, waits until more than 0.5 s of frame time has built up.
		float time = 0f;
		while (time <= 0.5f)
		{
			yield return null;
			time += Time.deltaTime;
		}
		List<BasePiece> deletePieces = this.m_boardManager.GetPiecesDamagedByColorBomb(this.m_PieceColor);
		if (deletePieces != null)
		{
			for (int j = 0, length = deletePieces.Count; j < length; j++)
			{
				// A frame is yielded only when a piece actually took damage, which spreads the
				// hits over successive frames.
				if (this.m_boardManager.PieceDamagedByBomb(base.ExecId, deletePieces[j].GetIndex, -1, this.PieceDeleteKind))
				{
					yield return null;
				}
			}
		}
		this.OnCallbackEnd();
		yield break;
	}

	// Token: 0x0600066D RID: 1645 RVA: 0x0003CAB4 File Offset: 0x0003AEB4
	private void OnLineReached(int lineIndex)
	{
		if (this.m_LineTargetIndexes == null)
		{
			return;
		}
		if (this.m_LineTargetIndexes[lineIndex] < 0)
		{
			// Once handled, an entry is set to -1, so a second call for the same line is ignored.
			return;
		}
		BasePiece pieceByIndex = this.m_boardManager.GetPieceByIndex(this.m_LineTargetIndexes[lineIndex]);
		if (pieceByIndex != null)
		{
			pieceByIndex.BlinkOn(0f, 0f, 0.3f, new Action<BasePiece>(this.OnChangeToLine), 128f, 200f);
		}
		else
		{
			// A target that no longer holds a piece counts as done at once, with no blink.
			this.m_LineTargetCount--;
		}
		this.m_LineTargetIndexes[lineIndex] = -1;
	}

	// Token: 0x0600066E RID: 1646 RVA: 0x0003CB40 File Offset: 0x0003AF40
	private void OnChangeToLine(BasePiece targetPiece)
	{
		if (targetPiece == null)
		{
			return;
		}
		this.m_boardManager.ChangeNormalToLinePiece(targetPiece.GetIndex, this.m_PieceColor, false);
		// The count drops only after the piece has been turned into a line piece of the bomb's
		// color.
		this.m_LineTargetCount--;
	}

	// Token: 0x04000AC1 RID: 2753
	private PieceDeleteAnimator m_SelfDeleteAnimator;

	// Token: 0x04000AC2 RID: 2754
	private IEnumerator m_ChangeAndBombEnumerator;

	// Token: 0x04000AC3 RID: 2755
	private int[] m_LineTargetIndexes;

	// Token: 0x04000AC4 RID: 2756
	private int m_LineTargetCount;
}
