/*
 * Base for popup open and close effects. Play stores the direction and callback and applies rate
 * 0. Update then adds the frame delta and passes elapsed time divided by m_AnimationTime to the
 * open or close hook. When the rate reaches 1, EndAnimation stops playback and calls the callback
 * once. FastPlay jumps straight to 1. Subclasses implement only the two rate hooks.
 */
using System;
using UnityEngine;

/// <summary>
/// ポップアップ開閉演出の基底
/// Play で m_AnimationTime 秒かけて割合 0→1 を UpdateOpenAnimation / UpdateCloseAnimation に渡し、終わったら EndAnimation でコールバックを呼ぶ。
/// </summary>
public abstract class PopupAnimationBase : MonoBehaviour
{
	[SerializeField]
	protected float				m_AnimationTime		= 0.3f;		// 演出時間(秒)

	protected PopupWindowBase	m_TargetWindow		= null;		// 演出するウィンドウ
	protected Action			OnAnimationEnd		= null;		// 演出終了時
	protected bool				m_IsOpen			= false;	// 開く演出か

	private bool				m_IsPlaying			= false;
	private float				m_ElapsedTime		= 0f;

	public bool IsPlaying { get { return m_IsPlaying; } }

	protected virtual void Awake()
	{
		// Searches this object and its parents for the window being animated.
		m_TargetWindow = GetComponentInParent<PopupWindowBase>();
	}

	/// <summary>
	/// 開くか閉じる演出を再生する
	/// </summary>
	public virtual void Play(bool isOpen, Action cbAnimationEnd)
	{
		m_IsOpen		= isOpen;
		OnAnimationEnd	= cbAnimationEnd;
		m_ElapsedTime	= 0f;
		m_IsPlaying		= true;

		UpdateRate(0f);
		// A time of zero or less would divide by zero in Update, so the effect finishes in the
		// same call, with rates 0 and then 1.
		if (m_AnimationTime <= 0f)
		{
			UpdateRate(1f);
			EndAnimation();
		}
	}

	/// <summary>
	/// 演出を一気に最後まで進める
	/// </summary>
	public virtual void FastPlay(bool isOpen, Action cbAnimationEnd)
	{
		m_IsOpen		= isOpen;
		OnAnimationEnd	= cbAnimationEnd;
		m_IsPlaying		= true;

		UpdateRate(1f);
		EndAnimation();
	}

	private void Update()
	{
		if (!m_IsPlaying)
		{
			return;
		}

		m_ElapsedTime += Time.deltaTime;
		// The rate is not clamped: with a time of 0.3 and 0.32 elapsed, the hook receives about
		// 1.07 before the effect ends.
		float rate = m_ElapsedTime / m_AnimationTime;
		UpdateRate(rate);
		if (rate >= 1f)
		{
			EndAnimation();
		}
	}

	private void UpdateRate(float rate)
	{
		if (m_IsOpen)
		{
			UpdateOpenAnimation(rate);
		}
		else
		{
			UpdateCloseAnimation(rate);
		}
	}

	/// <summary>
	/// 演出終了 (コールバックは一度だけ呼ぶ)
	/// </summary>
	protected virtual void EndAnimation()
	{
		m_IsPlaying = false;

		Action callback = OnAnimationEnd;
		// The callback is cleared before the call, so a callback that starts a new effect keeps
		// its own callback.
		OnAnimationEnd = null;
		if (callback != null)
		{
			callback();
		}
	}

	protected abstract void UpdateOpenAnimation(float rate);

	protected abstract void UpdateCloseAnimation(float rate);
}
