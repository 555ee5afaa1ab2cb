/*
 * Fades a single image in and out around skill activation, tracking whether a fade is running and
 * which direction was last requested. View enables the renderer before fading in. Hide leaves the
 * renderer enabled until its fade stops, then disables it and sets alpha to zero. Initialize
 * registers the image with the fade and starts a zero-time Hide.
 */
using UnityEngine;

/// <summary>
/// スキル発動時のフェード用イメージ.
/// </summary>
public class SkillFadeImage : SingletonMonoBehaviour<SkillFadeImage>
{
	[SerializeField]
	private FadeAnimation m_FadeAnimation = null;

	[SerializeField]
	private AppRenderer m_Image = null;

	/// <summary>
	/// fadeアニメーション中判定.
	/// </summary>
	private bool m_IsPlaying = false;
	public bool IsPlaying
	{
		get
		{
			return m_IsPlaying;
		}
	}

	/// <summary>
	/// 表示中判定.
	/// </summary>
	private bool m_IsView = false;

	/// <summary>
	/// アニメーション中フェード率を取得.
	/// </summary>
	public float GetFadeRate()
	{
		if (m_FadeAnimation == null)
		{
			if (m_IsView)
			{
				return 1f;
			}
			else
			{
				return 0f;
			}
		}

		// Returns the fade progress while showing and its complement while hiding, falling back to
		// 1 or 0 when no fade is assigned.
		if (m_IsView)
		{
			return m_FadeAnimation.PlayRate;
		}
		else
		{
			return 1f - m_FadeAnimation.PlayRate;
		}
	}

	protected override void Initialize()
	{
		if (m_FadeAnimation != null)
		{
			m_FadeAnimation.AddTargetImage(m_Image);
		}

		Hide(0f);
	}

	protected override void Release()
	{
	}

	public void View(float time = 0f)
	{
		m_IsView = true;

		if (m_Image != null)
		{
			m_Image.IsRendererEnable = true;
		}
		if (m_FadeAnimation != null)
		{
			m_IsPlaying = true;
			m_FadeAnimation.OnStopEvent = OnEndView;
			m_FadeAnimation.Play(false, time, 1f, 1, 0f);
		}
	}

	private void OnEndView()
	{
		m_IsPlaying = false;
	}

	public void Hide(float time = 0f)
	{
		m_IsView = false;

		if (m_FadeAnimation != null)
		{
			m_IsPlaying = true;
			m_FadeAnimation.OnStopEvent = OnEndHide;
			m_FadeAnimation.Play(true, time, 1f, 1, 0f);
		}
	}

	private void OnEndHide()
	{
		m_IsPlaying = false;
		if (m_Image != null)
		{
			m_Image.IsRendererEnable = false;
			m_Image.SetAlpha(0);
		}
	}
}
