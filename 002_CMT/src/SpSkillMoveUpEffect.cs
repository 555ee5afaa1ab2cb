/*
 * Counts a displayed number from 0 up to the added moves over one play cycle. It then shows the
 * final number, stops, invokes the count-up callback and destroys itself. OnDestroy invokes any
 * callback still pending, so the moves are handed over even when the object is removed early.
 */
using System;
using UnityEngine;

/// <summary>
/// 特別スキルで手数が増える演出。1周の間に 0 から増える数まで数え上げ、終わると知らせて消える。
/// </summary>
public class SpSkillMoveUpEffect : AppAnimationBase
{
	[SerializeField]
	private NumberViewer m_NumberViewer = null;

	private int m_Value;
	private Action m_CountUpCallback;

	public void SetEffectValue(int value)
	{
		m_Value = value;
		if (m_NumberViewer != null)
		{
			m_NumberViewer.SetValue(0, false, true);
		}
	}

	public void SetCountUpCallback(Action callback)
	{
		m_CountUpCallback = callback;
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		if (m_NumberViewer != null)
		{
			// Rounded on every frame: a value of 10 at playRate 0.34 shows 3.
			m_NumberViewer.SetValue(Mathf.RoundToInt(m_Value * playRate), false, true);
		}
	}

	public override void Execute(float deltaTime)
	{
		bool wasPlaying = IsPlaying;
		// m_PlayTime is read before the base step so that a looping animation wrapping to a
		// smaller time counts as the end of its first cycle.
		float before = m_PlayTime;
		base.Execute(deltaTime);
		// 再生時間が巻き戻った(1周した)か止まったら終わり
		if (wasPlaying && (!IsPlaying || m_PlayTime < before))
		{
			EndCountUp();
		}
	}

	private void EndCountUp()
	{
		if (m_NumberViewer != null)
		{
			m_NumberViewer.SetValue(m_Value, false, true);
		}
		// The callback is cleared before Stop and Destroy, so OnDestroy does not call it a second
		// time.
		Action callback = m_CountUpCallback;
		m_CountUpCallback = null;
		if (IsPlaying)
		{
			Stop();
		}
		if (callback != null)
		{
			callback();
		}
		Destroy(gameObject);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// 途中で消えても手数は渡す
		Action callback = m_CountUpCallback;
		m_CountUpCallback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
