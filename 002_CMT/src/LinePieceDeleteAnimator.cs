/*
 * Deletes pieces along straight rays that start at a special piece's grid cell. SetPlayInfo builds
 * the rays through AddDeleteLineData, which subclasses override, spawns one effect object per ray
 * and reserves the pieces each ray will reach. During play, UpdateAnimation turns the play rate
 * into a step count, and UpdateDrawLine advances every ray cell by cell, damaging pieces and
 * shaking their neighbors. A ray is removed once it leaves the board range or hits a cell the
 * board will not let it pass. When no rays remain, OnCallbackPieceDelete runs. SetPlayInfo must
 * precede Play, and Play resets the step cursor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Animator = UnityEngine.Animator;

public class LinePieceDeleteAnimator : PieceDeleteAnimator
{
	// Token: 0x0200029E RID: 670
	public struct LineData
	{
		// Token: 0x06000637 RID: 1591 RVA: 0x0003B3F9 File Offset: 0x000397F9
		 public LineData(Vector2 dir, Vector2 point)
		{
			this.m_Dir = dir;
			this.m_LineBasePoint = point;
			this.m_PointOffset = Vector2.zero;
			this.m_EffectTrans = null;
		}

        // Token: 0x06000638 RID: 1592 RVA: 0x0003B430 File Offset: 0x00039830
        public LineData(Vector2 dir, Vector2 point, Vector2 offset)
		{
			// The offset is added to the base point, so a ray offset by (-1, 0) from (4, 2) starts
			// at (3, 2); the offset is kept for placing the effect.
			this.m_Dir = dir;
			this.m_LineBasePoint = new Vector2(point.x + offset.x, point.y + offset.y);
			this.m_PointOffset = offset;
			this.m_EffectTrans = null;
		}

        /// <summary>
        /// Unit step per cell along the ray, e.g. (0, -1) or (1, 0).
        /// </summary>
        public Vector2 m_Dir;
        /// <summary>
        /// Grid point of the ray's first cell, offset already included.
        /// </summary>
        public Vector2 m_LineBasePoint;
        public Vector2 m_PointOffset;
        /// <summary>
        /// Effect object that follows this ray; null when no effect prefab is set.
        /// </summary>
        public Transform m_EffectTrans;
    }

    // Token: 0x04000A5C RID: 2652
    private const int QUAKE_OFFSET = 2;

	// Token: 0x04000A5D RID: 2653
	private const float QUAKE_DELAY_TIME = 0.1f;

	// Token: 0x04000A5E RID: 2654
	private PuzzleSetting.ObjectDeleteKind m_PieceDeleteKind;

	// Token: 0x04000A5F RID: 2655
	private PuzzleSetting.BoardBitType m_PieceKind = PuzzleSetting.BoardBitType.Stripe;

	// Token: 0x04000A60 RID: 2656
	private PieceDeleteAnimator m_SelfDeleteAnimator;

	// Token: 0x04000A61 RID: 2657
	[SerializeField]
	private GameObject m_SrcEffectPrefab;

	// Token: 0x04000A62 RID: 2658
	protected List<LinePieceDeleteAnimator.LineData> m_Lines = new List<LinePieceDeleteAnimator.LineData>();

	// Token: 0x04000A63 RID: 2659
	protected List<Transform> m_EffectTrans;

	// Token: 0x04000A64 RID: 2660
	private int m_BackIndex;

	// Token: 0x170004C4 RID: 1220
	// (get) Token: 0x06000626 RID: 1574 RVA: 0x0003B851 File Offset: 0x00039C51
	protected override PuzzleSetting.ObjectDeleteKind DefaultPieceDeleteKind => this.m_PieceDeleteKind;

	// Token: 0x06000627 RID: 1575 RVA: 0x0003B85C File Offset: 0x00039C5C
	public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
	{
		base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);
		// Ray setup, effect creation and reservation happen only when a piece is given; with null,
		// only the delete effect is prepared.
		if (piece != null)
		{
			this.m_PieceKind = piece.GetPieceKind;
			this.m_PieceDeleteKind = BasePiece.GetDeleteKindByPiece(piece);
			// Removes the rays and effect objects left by an earlier call before new ones are
			// added.
			this.ClearLineData();
			this.AddDeleteLineData();
			if (this.m_SrcEffectPrefab != null)
			{
				this.m_EffectTrans = new List<Transform>();
				for (int i = 0; i < this.m_Lines.Count; i++)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.m_SrcEffectPrefab, Vector3.zero, Quaternion.identity, base.gameObject.transform);
					this.m_EffectTrans.Add(gameObject.transform);
					// The effect starts at the ray's offset scaled by 66 * 0.01, e.g. offset (-1,
					// 0) gives local x -0.66.
					this.m_EffectTrans[i].localPosition = new Vector3(this.m_Lines[i].m_PointOffset.x * 66f * 0.01f, this.m_Lines[i].m_PointOffset.y * 66f * 0.01f, 0f);
					// LineData is a struct, so the list entry has to be copied, changed and
					// written back for the transform to stick.
					LinePieceDeleteAnimator.LineData lineData = this.m_Lines[i];
					lineData.m_EffectTrans = this.m_EffectTrans[i];
					this.m_Lines[i] = lineData;
				}
			}
			// Runs after the rays exist, since it walks m_Lines.
			this.ReserveDamagedPiece();
		}
		if (this.m_SelfDeleteAnimator == null)
		{
			GameObject gameObject2 = PuzzleAnimeDataList.GetInstance().EffectList.CreateObject(PieceEffectPrefabList.Ids.NormalDelete);
			if (gameObject2 != null)
			{
				this.m_SelfDeleteAnimator = gameObject2.GetComponent<PieceDeleteAnimator>();
				if (this.m_SelfDeleteAnimator == null)
				{
					UnityEngine.Object.Destroy(gameObject2);
				}
				else
				{
					CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.EffectFrontArea, gameObject2.transform, false);
				}
			}
		}
		if (this.m_SelfDeleteAnimator != null)
		{
			this.m_SelfDeleteAnimator.SetPlayInfo(piece, -1, new Action(this.OnSelfDeleteEnd));
		}
	}

	// Token: 0x06000628 RID: 1576 RVA: 0x0003B97C File Offset: 0x00039D7C
	protected void ClearLineData()
	{
		this.m_Lines.Clear();
		if (this.m_EffectTrans != null)
		{
			// Effect objects are owned here and destroyed with the list.
			foreach (Transform transform in this.m_EffectTrans)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
			this.m_EffectTrans.Clear();
		}
		this.m_EffectTrans = null;
	}

	// Token: 0x06000629 RID: 1577 RVA: 0x0003B9FC File Offset: 0x00039DFC
	protected virtual void AddDeleteLineData()
	{
		Vector2 point = new Vector2((float)PuzzlePointData.GetLineX(this.m_PieceIndex), (float)PuzzlePointData.GetLineY(this.m_PieceIndex));
		// Stripe pieces get two rays along the y axis and Border pieces get two along the x axis;
		// any other kind gets no rays.
		if (this.m_PieceKind == PuzzleSetting.BoardBitType.Stripe)
		{
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(0f, -1f), point));
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(0f, 1f), point));
			return;
		}
		if (this.m_PieceKind == PuzzleSetting.BoardBitType.Border)
		{
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(-1f, 0f), point));
			this.m_Lines.Add(new LinePieceDeleteAnimator.LineData(new Vector2(1f, 0f), point));
		}
	}

	// Token: 0x0600062A RID: 1578 RVA: 0x0003BAC4 File Offset: 0x00039EC4
	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		// The caller's loop count, total time and speed are replaced with 1, 2 and 1.
		loopCount = 1;
		totalTime = 2f;
		playSpeed = 1f;
		if (this.m_SelfDeleteAnimator != null)
		{
			this.m_SelfDeleteAnimator.Play(1f, 2f, -1, 0f);
		}
		// Restarting at step 0 makes the rays sweep from the piece's own cell.
		this.m_BackIndex = 0;
		base.Play(totalTime, playSpeed, loopCount, delayTime);
	}

	// Token: 0x0600062B RID: 1579 RVA: 0x0003BB40 File Offset: 0x00039F40
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// Rays sweep during the first quarter of the play rate, which is scaled to 0..1; e.g. a
		// playRate of 0.125 gives a rate of 0.5. After that, a rate of 1 finishes any steps still
		// due.
		if (playRate <= 0.25f && this.m_Lines.Count > 0)
		{
			this.UpdateDrawLine(playRate * 4f);
			return;
		}
		this.UpdateDrawLine(1f);
	}

	// Token: 0x0600062C RID: 1580 RVA: 0x0003BB78 File Offset: 0x00039F78
	private void UpdateDrawLine(float rate)
	{
		// Without effect objects (no prefab set), rays are not advanced here.
		if (this.m_EffectTrans == null)
		{
			return;
		}
		if (this.m_Lines.Count <= 0)
		{
			return;
		}
		// Rate maps to a step from 0 to 9, e.g. 0.5 gives step 4; ten steps match the reach of
		// ReserveDamagedPiece.
		int num = (int)(rate * 9f);
		if (this.m_BackIndex <= num)
		{
			// Every step from m_BackIndex through num is processed, so a long frame catches up;
			// e.g. m_BackIndex 2 and num 5 handle steps 2 to 5, then m_BackIndex becomes 6.
			for (int i = this.m_BackIndex; i <= num; i++)
			{
				// Rays are walked backwards so that RemoveAt does not skip the next entry.
				for (int j = this.m_Lines.Count - 1; j >= 0; j--)
				{
					LinePieceDeleteAnimator.LineData lineData = this.m_Lines[j];
					if (this.DamagedPiece((int)(lineData.m_LineBasePoint.x + lineData.m_Dir.x * (float)i), (int)(lineData.m_LineBasePoint.y + lineData.m_Dir.y * (float)i), lineData.m_Dir))
					{
						this.m_Lines.RemoveAt(j);
						if (lineData.m_EffectTrans != null)
						{
							// A stopped ray leaves its effect half a cell back along its
							// direction, at the edge of the cell it reached.
							lineData.m_EffectTrans.localPosition = new Vector3(((lineData.m_PointOffset.x + lineData.m_Dir.x * (float)i - lineData.m_Dir.x * 0.5f) * 66f * 0.01f), ((lineData.m_PointOffset.y + lineData.m_Dir.y * (float)i - lineData.m_Dir.y * 0.5f) * 66f * 0.01f), this.m_EffectTrans[j].localPosition.z);
						}
					}
					else if (lineData.m_EffectTrans != null)
					{
						lineData.m_EffectTrans.localPosition = new Vector3(((lineData.m_PointOffset.x + lineData.m_Dir.x * (float)i) * 66f * 0.01f)
							, ((lineData.m_PointOffset.y + lineData.m_Dir.y * (float)i) * 66f * 0.01f), this.m_EffectTrans[j].localPosition.z);
					}
				}
			}
			this.m_BackIndex = num + 1;
		}
		// When no rays remain, this runs on every later update as well.
		if (this.m_Lines.Count <= 0)
		{
			this.OnCallbackPieceDelete();
		}
	}

	// Token: 0x0600062D RID: 1581 RVA: 0x0003BD03 File Offset: 0x0003A103
	protected bool CheckEnableTarget(int x, int y)
	{
		// Accepts x from 0 to PUZZLE_HORIZONTAL_LIMIT_X inclusive and y from 1 to
		// PUZZLE_VERTICAL_LIMIT_Y - 1.
		return x >= 0 && x <= PuzzleSetting.PUZZLE_HORIZONTAL_LIMIT_X && y > 0 && y < PuzzleSetting.PUZZLE_VERTICAL_LIMIT_Y;
	}

	// Token: 0x0600062E RID: 1582 RVA: 0x0003BD1B File Offset: 0x0003A11B
	protected void ReserveDamagedPiece()
	{
		int count = this.m_Lines.Count;
		if (count <= 0)
		{
			return;
		}
		for (int i = 0; i < count; i++)
		{
			LinePieceDeleteAnimator.LineData lineData = this.m_Lines[i];
			int x = (int)lineData.m_LineBasePoint.x;
			int y = (int)lineData.m_LineBasePoint.y;
			int dirX = (int)lineData.m_Dir.x;
			int dirY = (int)lineData.m_Dir.y;
			// Each ray reaches at most ten cells (steps 0 to 9), matching the range UpdateDrawLine
			// can reach.
			for (int step = 0; step <= 9; step++)
			{
				int boardIndexByPoint = PuzzlePointData.GetBoardIndexByPoint(x, y);
				if (!this.CheckEnableTarget(x, y))
				{
					break;
				}
				BasePiece pieceByIndex = this.m_boardManager.GetPieceByIndex(boardIndexByPoint);
				if (pieceByIndex != null && pieceByIndex.IsDeletableBySpBomb())
				{
					pieceByIndex.ReserveDeletePiece();
				}
				// The cell that blocks the ray is still reserved before the walk stops.
				if (!this.m_boardManager.IsPossibleThroughBoard(boardIndexByPoint))
				{
					break;
				}
				x += dirX;
				y += dirY;
			}
		}
	}

	// Token: 0x0600062F RID: 1583 RVA: 0x0003BD30 File Offset: 0x0003A130
	protected bool DamagedPiece(int x, int y, Vector2 m_Dir)
	{
		// Returns true when the ray must stop, either because the cell is out of range or because
		// the board does not let it pass; a blocking cell is still damaged.
		bool result = false;
		if (this.CheckEnableTarget(x, y))
		{
			int boardIndexByPoint = PuzzlePointData.GetBoardIndexByPoint(x, y);
			if (!this.m_boardManager.IsPossibleThroughBoard(boardIndexByPoint))
			{
				result = true;
			}
			BasePiece pieceByIndex = this.m_boardManager.GetPieceByIndex(boardIndexByPoint);
			if (pieceByIndex != null)
			{
				// The reservation made by ReserveDamagedPiece is ended before the damage is
				// applied.
				pieceByIndex.EndReserveDelete();
			}
			if (this.m_boardManager.PieceDamagedByBomb(this.ExecId, boardIndexByPoint, boardIndexByPoint, this.PieceDeleteKind))
			{
				this.m_boardManager.AddScore(boardIndexByPoint, ScoreUtils.ScorePointKind.SHIFT_RUNTER, 1, false);
			}
			// The quake goes across the ray: a ray along x shakes cells at ShiftBoardIndex offsets
			// (0, ±1) and (0, ±2), with delays 0 and 0.1 s and strength 1 and 2.
			if (m_Dir.x != 0f)
			{
				for (int i = 0; i < 2; i++)
				{
					BasePiece pieceByIndex2 = this.m_boardManager.GetPieceByIndex(PuzzlePointData.ShiftBoardIndex(boardIndexByPoint, 0, i + 1));
					if (pieceByIndex2 != null)
					{
						pieceByIndex2.Quake(new Vector2((float)x, (float)y), 1, (float)i * QUAKE_DELAY_TIME, i + 1);
					}
					pieceByIndex2 = this.m_boardManager.GetPieceByIndex(PuzzlePointData.ShiftBoardIndex(boardIndexByPoint, 0, -(i + 1)));
					if (pieceByIndex2 != null)
					{
						pieceByIndex2.Quake(new Vector2((float)x, (float)y), 1, (float)i * QUAKE_DELAY_TIME, i + 1);
					}
				}
			}
			else if (m_Dir.y != 0f)
			{
				// A ray along y shakes cells at offsets (±1, 0) and (±2, 0) in the same way.
				for (int j = 0; j < 2; j++)
				{
					BasePiece pieceByIndex3 = this.m_boardManager.GetPieceByIndex(PuzzlePointData.ShiftBoardIndex(boardIndexByPoint, j + 1, 0));
					if (pieceByIndex3 != null)
					{
						pieceByIndex3.Quake(new Vector2((float)x, (float)y), 1, (float)j * QUAKE_DELAY_TIME, j + 1);
					}
					pieceByIndex3 = this.m_boardManager.GetPieceByIndex(PuzzlePointData.ShiftBoardIndex(boardIndexByPoint, -(j + 1), 0));
					if (pieceByIndex3 != null)
					{
						pieceByIndex3.Quake(new Vector2((float)x, (float)y), 1, (float)j * QUAKE_DELAY_TIME, j + 1);
					}
				}
			}
		}
		else
		{
			result = true;
		}
		return result;
	}

	// Token: 0x06000630 RID: 1584 RVA: 0x0003BF0D File Offset: 0x0003A30D
	protected override void OnFinish()
	{
		// Effect objects are destroyed when the animation finishes.
		this.ClearLineData();
		base.OnFinish();
	}

	// Token: 0x06000631 RID: 1585 RVA: 0x0003BF1B File Offset: 0x0003A31B
	private void OnSelfDeleteEnd()
	{
		this.m_SelfDeleteAnimator = null;
	}
}
