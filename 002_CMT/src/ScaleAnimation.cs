/*
 * Tweens an AppRenderer's scale from its current value to a target over a set time.
 * AppAnimationBase drives it through Play, UpdateAnimation and OnFinish, and a one-shot callback
 * runs when the tween finishes.
 */
using System;
using UnityEngine;

/// <summary>
/// 対象の画像の倍率を変えるアニメーション
/// </summary>
public class ScaleAnimation : AppAnimationBase
{
	protected AppRenderer	m_TargetRenderer	= null;		// 拡縮する画像

	private Vector3			m_From				= Vector3.one;
	private Vector3			m_To				= Vector3.one;
	private Action			m_OnEnd				= null;		// 拡縮が終わった時

	public void SetTarget(AppRenderer target)
	{
		m_TargetRenderer = target;
	}

	/// <summary>
	/// 今の倍率から scale まで time 秒で変える
	/// </summary>
	public void ScaleByTime(Vector3 scale, float time, Action callback)
	{
		// The start scale is read when this is called, so SetTarget must come before ScaleByTime.
		// With no target, the tween starts from one.
		m_From	= (m_TargetRenderer != null) ? m_TargetRenderer.GetScale() : Vector3.one;
		m_To	= scale;
		m_OnEnd	= callback;

		Play(time, 1f, 1, 0f);
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		if (m_TargetRenderer != null)
		{
			m_TargetRenderer.SetScale(Vector3.Lerp(m_From, m_To, Mathf.Clamp01(playRate)));
		}
	}

	protected override void OnFinish()
	{
		base.OnFinish();

		// The callback is cleared before it runs, so a callback that starts a new ScaleByTime
		// keeps its own new callback.
		Action callback = m_OnEnd;
		m_OnEnd = null;
		if (callback != null)
		{
			callback();
		}
	}
}
