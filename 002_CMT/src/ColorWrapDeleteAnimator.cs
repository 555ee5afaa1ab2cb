/*
 * Runs a color-bomb deletion that first plays a normal delete effect on the given piece, then
 * turns each normal piece of the target color into a wrapping piece, then applies color-bomb
 * damage. Control passes from Play to the delete effect, from its end callback to the
 * OnChangeColorLine enumerator, and then to UpdateAnimation, which steps that enumerator once per
 * frame. m_LineTargetIndexes and m_LineTargetCount are shared between the coroutine and the line
 * callbacks. The coroutine waits for the count to reach zero before it moves on. SetPlayInfo has
 * to come before Play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorWrapDeleteAnimator : PieceDeleteAnimator
{
	// Token: 0x170004C7 RID: 1223
	// (get) Token: 0x0600065A RID: 1626 RVA: 0x0003C6DE File Offset: 0x0003AADE
	protected override PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind => PuzzleSetting.ObjectDeleteKind.ColorBomb;

	// Token: 0x0600065B RID: 1627 RVA: 0x0003C6E4 File Offset: 0x0003AAE4
	public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
	{
		base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);
		// The effect object is built only when none is held; OnSelfDeleteEnd clears it after each
		// run.
		if (this.m_SelfDeleteAnimator == null)
		{
			GameObject gameObject = PuzzleAnimeDataList.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.NormalDelete);
			if (gameObject != null)
			{
				this.m_SelfDeleteAnimator = gameObject.GetComponent<PieceDeleteAnimator>();
				// The spawned object is discarded if it lacks a PieceDeleteAnimator, which makes
				// Play start the wrap conversion immediately.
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
			// No converge target (-1); OnSelfDeleteEnd is the end callback that starts the
			// conversion coroutine.
			this.m_SelfDeleteAnimator.SetPlayInfo(piece, targetColor, -1, new Action(this.OnSelfDeleteEnd));
		}
	}

	// Token: 0x0600065C RID: 1628 RVA: 0x0003C780 File Offset: 0x0003AB80
	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		// The caller's loop count is ignored and set to -1; this animator ends its run through
		// OnCallbackEnd at the end of the coroutine.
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

	// Token: 0x0600065D RID: 1629 RVA: 0x0003C7E1 File Offset: 0x0003ABE1
	public override void Stop()
	{
		base.Stop();
		// With the enumerator gone, the coroutine does not resume; work it has already done is not
		// undone.
		this.m_ChangeAndBombEnumerator = null;
	}

	// Token: 0x0600065E RID: 1630 RVA: 0x0003C7F1 File Offset: 0x0003ABF1
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// Each frame resumes the coroutine once and releases it when MoveNext reports the end.
		if (this.m_ChangeAndBombEnumerator != null && !this.m_ChangeAndBombEnumerator.MoveNext())
		{
			this.m_ChangeAndBombEnumerator = null;
		}
	}

	// Token: 0x0600065F RID: 1631 RVA: 0x0003C812 File Offset: 0x0003AC12
	private void OnSelfDeleteEnd()
	{
		this.m_SelfDeleteAnimator = null;
		// Nulling the effect lets the next SetPlayInfo create a new one.
		this.m_ChangeAndBombEnumerator = this.OnChangeColorLine();
	}

	// Token: 0x06000660 RID: 1632 RVA: 0x0003C828 File Offset: 0x0003AC28
	private IEnumerator OnChangeColorLine()
	{
		this.m_LineTargetIndexes = this.m_boardManager.GetNormalColorPieceIndexes(this.m_PieceColor);
		this.m_LineTargetCount = 0;
		if (this.m_LineTargetIndexes != null)
		{
			this.m_LineTargetCount = this.m_LineTargetIndexes.Length;
		}
		// The line index i is passed to ColorBombLineAnimator and comes back to OnLineReached;
		// each target piece is reserved for change before its line lands.
		for (int i = 0; i < this.m_LineTargetCount; i++)
		{
			BasePiece basePiece = this.m_boardManager.GetPieceByIndex(this.m_LineTargetIndexes[i]);
			if (basePiece != null)
			{
				basePiece.ReserveChangePiece();
			}
			ColorBombLineAnimator.CreateAndPlay(i, this.m_ViewPosition, PuzzlePointData.GetBoardPosition(this.m_LineTargetIndexes[i]), new Action<int>(this.OnLineReached));
		}
		// Holds until all targets are converted or skipped; an empty or null target list leaves
		// the count at 0 and skips the wait.
		while (this.m_LineTargetCount > 0)
		{
			yield return null;
		}
		// Then waits a further moment, until more than 0.5 s of deltaTime has accumulated.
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
				// Only successful damage yields a frame, so the hits land one per frame.
				if (this.m_boardManager.PieceDamagedByBomb(this.ExecId,deletePieces[j].GetIndex, -1, this.PieceDeleteKind))
				{
					yield return null;
				}
			}
		}
		this.OnCallbackEnd();
		yield break;
	}

	// Token: 0x06000661 RID: 1633 RVA: 0x0003C844 File Offset: 0x0003AC44
	private void OnLineReached(int lineIndex)
	{
		if (this.m_LineTargetIndexes == null)
		{
			return;
		}
		// Entries are set to -1 once handled, which makes repeated calls for the same line
		// harmless.
		if (this.m_LineTargetIndexes[lineIndex] < 0)
		{
			return;
		}
		BasePiece pieceByIndex = this.m_boardManager.GetPieceByIndex(this.m_LineTargetIndexes[lineIndex]);
		if (pieceByIndex != null)
		{
			pieceByIndex.BlinkOn(0f, 0f, 0.3f, new Action<BasePiece>(this.OnChangeToWrap), 128f, 200f);
		}
		else
		{
			// If the target cell is empty, the line counts as finished without blinking.
			this.m_LineTargetCount--;
		}
		this.m_LineTargetIndexes[lineIndex] = -1;
	}

	// Token: 0x06000662 RID: 1634 RVA: 0x0003C8D0 File Offset: 0x0003ACD0
	private void OnChangeToWrap(BasePiece targetPiece)
	{
		if (targetPiece == null)
		{
			return;
		}
		this.m_boardManager.ChangePiece(targetPiece.GetIndex, this.m_PieceColor, PuzzleSetting.BoardBitType.Wrapping, false);
		// Decremented only after ChangePiece has made the piece a wrapping piece of the bomb's
		// color.
		this.m_LineTargetCount--;
	}

	// Token: 0x04000ABC RID: 2748
	private PieceDeleteAnimator m_SelfDeleteAnimator;

	// Token: 0x04000ABD RID: 2749
	private IEnumerator m_ChangeAndBombEnumerator;

	// Token: 0x04000ABE RID: 2750
	private int[] m_LineTargetIndexes;

	// Token: 0x04000ABF RID: 2751
	private int m_LineTargetCount;
}
