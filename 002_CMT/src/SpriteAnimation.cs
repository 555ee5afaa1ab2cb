/*
 * Flips the frames of a SpriteAnimeData onto an AppRenderer as the base animation's play rate
 * advances. Init sets the renderer, Play sets the data and uses its animationTime as the cycle
 * length, and each update shows the frame for the current rate.
 */
using UnityEngine;

/// <summary>
/// SpriteAnimeData のコマを対象の画像に順に出すアニメーション
/// </summary>
public class SpriteAnimation : AppAnimationBase
{
	protected AppRenderer		m_TargetRenderer	= null;		// コマを出す画像
	protected SpriteAnimeData	m_AnimeData			= null;		// 再生中のデータ

	private Sprite				m_CurrentSprite		= null;

	public void Init(AppRenderer target)
	{
		m_TargetRenderer = target;
		m_CurrentSprite = null;
	}

	/// <summary>
	/// data を再生する (1回の時間は data の時間)
	/// </summary>
	public void Play(SpriteAnimeData data, float playSpeed = 1f, int loopCount = -1, float delayTime = 0f)
	{
		m_AnimeData = data;
		if (data == null)
		{
			// Null data clears the current data and returns without starting playback, so
			// UpdateAnimation draws nothing.
			return;
		}

		// The first frame is shown at once, before any delay or update runs.
		SetSprite(data.GetSprite(0f));
		Play(data.animationTime, playSpeed, loopCount, delayTime);
	}

	public void SetAlpha(float alpha)
	{
		if (m_TargetRenderer != null)
		{
			m_TargetRenderer.SetAlpha(alpha);
		}
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		if (m_AnimeData != null)
		{
			SetSprite(m_AnimeData.GetSprite(playRate));
		}
	}

	private void SetSprite(Sprite sprite)
	{
		// Only a changed sprite is sent to the renderer. Init resets m_CurrentSprite, so a newly
		// set renderer always gets its first frame.
		if (m_TargetRenderer == null || sprite == m_CurrentSprite)
		{
			return;
		}
		m_CurrentSprite = sprite;
		m_TargetRenderer.SetSprite(sprite);
	}
}
