/*
 * Layout anchor that fills the space between the top of the board frame and the top of the screen,
 * and plays an optional slide-in start animation.
 */
using System;
using UnityEngine;

public class PuzzleTopViewArea : AppLayoutAnchor
{
	protected override void UpdatePosition(Vector3 position)
	{
		if (this.m_BoardFrameTransform != null)
		{
			// Example: y 100, frame height 400 and offset 10 put the lower edge at 310; with a
			// screen height of 1280 the height is 970 and y becomes 795, the middle of that span.
			position.y += this.m_BoardFrameTransform.sizeDelta.y * 0.5f + this.m_BoardFrameMaskOffsetH;
			float height = DisplaySetting.ScreenHeight - position.y;
			this.ThisRectTransform.sizeDelta = new Vector2(DisplaySetting.ScreenWidth, height);
			position.y += height * 0.5f;
		}
		base.UpdatePosition(position);
	}

	public void PlayStartAnimation(Action cbEnd)
	{
		if (this.m_StartAnimation != null)
		{
			// Without an animation the callback still runs at once, so callers always get it.
			this.m_StartAnimation.Play(cbEnd);
		}
		else if (cbEnd != null)
		{
			cbEnd();
		}
	}

	[SerializeField]
	protected RectTransform m_BoardFrameTransform;

	[SerializeField]
	protected float m_BoardFrameMaskOffsetH;

	[SerializeField]
	protected CharaSlideInAnimation m_StartAnimation;
}
