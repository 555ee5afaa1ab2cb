/*
 * Fades the alpha of a set of registered AppRenderer targets. It uses the base class's timing to
 * turn the play rate into an alpha that rises or falls. Targets must be added with AddTargetImage
 * before calling Play. m_IsFadeOut picks the direction, and m_FadeStatus mirrors it until Stop or
 * FastFade resets it to None.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 対象の画像のアルファをフェードさせるアニメーション
/// Play(true) で不透明→透明、Play(false) で透明→不透明。
/// </summary>
public class FadeAnimation : AppAnimationBase
{
	/// <summary>
	/// フェードの状態
	/// </summary>
	public enum FadeStatus : byte
	{
		None,		// 止まっている
		FadeOut,	// 透明になっていく
		FadeIn,		// 不透明になっていく
	}

	[SerializeField]
	protected float				m_AnimationTime	= 0.5f;		// 標準のフェード時間

	protected FadeStatus		m_FadeStatus	= FadeStatus.None;
	protected bool				m_IsFadeOut		= false;	// 透明になっていく向きか

	/// <summary>
	/// Holds no duplicates or nulls, but an entry can still become null later when its Unity object
	/// is destroyed, so every loop checks again.
	/// </summary>
	private List<AppRenderer>	m_TargetImages	= new List<AppRenderer>();

	/// <summary>標準のフェード時間</summary>
	public float AnimationTime { get { return m_AnimationTime; } }

	/// <summary>
	/// フェードさせる画像を追加
	/// </summary>
	public void AddTargetImage(AppRenderer image)
	{
		if (image == null || m_TargetImages.Contains(image))
		{
			return;
		}
		m_TargetImages.Add(image);
	}

	/// <summary>
	/// フェード開始
	/// </summary>
	/// <param name="isFadeOut">true:透明になっていく false:不透明になっていく</param>
	/// <param name="animationTime">フェード時間 (負なら標準の時間)</param>
	public virtual void Play(bool isFadeOut, float animationTime = -1f, float playSpeed = 1f, int loopCount = 1, float delayTime = 0f)
	{
		m_IsFadeOut		= isFadeOut;
		m_FadeStatus	= isFadeOut ? FadeStatus.FadeOut : FadeStatus.FadeIn;

		// The starting alpha is set at once, so the targets begin from the fully opaque or fully
		// transparent end rather than whatever alpha they held.
		SetAlpha(isFadeOut ? 1f : 0f);
		// A negative time means the inspector default. The default of -1 therefore uses
		// m_AnimationTime, for example 0.5 seconds.
		base.Play((animationTime < 0f) ? m_AnimationTime : animationTime, playSpeed, loopCount, delayTime);
	}

	/// <summary>
	/// 再生中のフェードを今の位置から逆向きにする
	/// </summary>
	public virtual bool ReversePlay()
	{
		if (!IsPlaying)
		{
			return false;
		}

		m_IsFadeOut		= !m_IsFadeOut;
		m_FadeStatus	= m_IsFadeOut ? FadeStatus.FadeOut : FadeStatus.FadeIn;
		// Mirrors the elapsed time. With 0.2 of 0.5 seconds played, play time becomes 0.3, so the
		// reversed fade has only the 0.2 seconds already covered left to run.
		m_PlayTime		= Mathf.Max(0f, m_TotalTime - m_PlayTime);
		return true;
	}

	/// <summary>
	/// 演出なしでフェード後の状態にする
	/// </summary>
	public virtual void FastFade(bool isFadeOut)
	{
		m_IsFadeOut = isFadeOut;
		if (IsPlaying)
		{
			// Stopping first keeps UpdateAnimation from overwriting the final alpha on the next
			// frame.
			Stop();
		}
		m_FadeStatus = FadeStatus.None;
		// Fade-out ends at alpha 0 and fade-in at 1, the opposite of the values Play starts from.
		SetAlpha(isFadeOut ? 0f : 1f);
	}

	/// <summary>
	/// 画像の色 (RGB 0〜1) を変える。アルファはそのまま
	/// </summary>
	public void ChangeColor(float r, float g, float b)
	{
		for (int i = 0; i < m_TargetImages.Count; i++)
		{
			if (m_TargetImages[i] != null)
			{
				m_TargetImages[i].SetColor(new Color(r, g, b));
			}
		}
	}

	public override void Stop()
	{
		// The status is reset before the base stops, so anything that checks the status sees None
		// once Stop has run.
		m_FadeStatus = FadeStatus.None;
		base.Stop();
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		float rate = Mathf.Clamp01(playRate);
		// On a fade-out, a rate of 0.25 gives alpha 0.75. Clamping keeps rates outside 0 to 1 from
		// pushing the alpha out of range.
		SetAlpha(m_IsFadeOut ? 1f - rate : rate);
	}

	private void SetAlpha(float alpha)
	{
		for (int i = 0; i < m_TargetImages.Count; i++)
		{
			if (m_TargetImages[i] != null)
			{
				m_TargetImages[i].SetAlpha(alpha);
			}
		}
	}
}
