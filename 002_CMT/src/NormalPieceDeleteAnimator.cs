/*
 * Plays a colored delete animation for one normal piece through a Unity Animator and keeps a
 * flower sprite renderer in step with the animated sprite. SetPlayInfo places the flower and
 * stores the color, Play delays the start according to distance from a converge target, and the
 * first UpdateAnimation call configures the Animator.
 */
using System;
using UnityEngine;
using Animator = UnityEngine.Animator;

public class NormalPieceDeleteAnimator : PieceDeleteAnimator
{
	// Token: 0x06000641 RID: 1601 RVA: 0x0003C197 File Offset: 0x0003A597
	public override void SetPlayInfo(BasePiece piece, BasePiece.PieceColor targetColor, int convergeTargetIndex, Action m_cbForDelPiece)
	{
		base.SetPlayInfo(piece, targetColor, convergeTargetIndex, m_cbForDelPiece);
		if (this.m_FlowerRenderer != null)
		{
			this.m_FlowerRenderer.SetLocalPosition(this.m_ViewPosition);
		}
		// The color is cached here because UpdateAnimation reads it when the Animator starts.
		this.colorIndex = (int)this.m_PieceColor;
	}

	// Token: 0x06000642 RID: 1602 RVA: 0x0003C1CC File Offset: 0x0003A5CC
	public override void Play(float totalTime, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		delayTime = 0f;
		if (this.m_Animator != null)
		{
			int num = 0;
			// Delay is 0.1 s per whole 66-unit cell between the piece and its converge target,
			// e.g. a distance of 132 gives 2 cells and 0.2 s; with no target, or with the piece as
			// its own target, the delay is 0.
			if (this.m_ConvergeTargetIndex >= 0 && this.m_PieceIndex != this.m_ConvergeTargetIndex)
			{
				float num2 = Vector3.Distance(PuzzlePointData.GetBoardPosition(this.m_PieceIndex), PuzzlePointData.GetBoardPosition(this.m_ConvergeTargetIndex));
				num = (int)(num2 / 66f);
			}
			delayTime = (float)num * 0.1f;
		}
		playSpeed = 1f;
		base.Play(totalTime, playSpeed, loopCount, delayTime);
	}

	// Token: 0x06000643 RID: 1603 RVA: 0x0003C249 File Offset: 0x0003A649
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// Runs once per play: sets the speed, passes the color as colorIndex + 1, and restarts the
		// "DeletePieceIdle" state from time 0.
		if (!this.m_IsPlaying)
		{
			this.m_Animator.speed = this.m_PlaySpeed;
			this.m_Animator.SetInteger("color", this.colorIndex + 1);
			this.m_Animator.Play("DeletePieceIdle", 0, 0f);
			this.m_IsPlaying = true;
		}
		if (this.m_FlowerRenderer != null)
		{
			Sprite sprite = this.m_FlowerRenderer.GetSprite();
			// The sprite is pushed back to the renderer only when the Animator has switched it.
			if (sprite != this.m_BackSprite)
			{
				this.m_FlowerRenderer.SetSprite(sprite, false);
			}
			this.m_BackSprite = sprite;
		}
	}

	// Token: 0x06000644 RID: 1604 RVA: 0x0003C2EC File Offset: 0x0003A6EC
	public override void OnRandomChangePosition()
	{
		if (this.m_FlowerRenderer == null)
		{
			return;
		}
		Vector3 localPosition = this.m_FlowerRenderer.GetLocalPosition();
		// Shifts the flower by a random amount of up to 8 units on each axis.
		localPosition.x += AppUtils.GetRandom(-8f, 8f);
		localPosition.y += AppUtils.GetRandom(-8f, 8f);
		this.m_FlowerRenderer.SetLocalPosition(localPosition);
	}

	// Token: 0x04000AA9 RID: 2729
	[SerializeField]
	private AppSpriteRenderer m_FlowerRenderer;

	// Token: 0x04000AAA RID: 2730
	private Sprite m_BackSprite;
    private int colorIndex;
}
