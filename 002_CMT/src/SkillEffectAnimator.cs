/*
 * Plays one skill effect and, for a targeted effect, applies the skill to its target partway
 * through. Play places the effect and, when targeted, raises the target's effect count and starts
 * its blink. Once playRate reaches m_ExecuteRate, or at finish if it never did, ExecuteTarget
 * raises the execute count and runs the skill. The effect ends only when the animation has
 * finished and no SkillDeleteLineAnimator is still running; TryEnd then lowers the counts, fires
 * OnNextEvent once and destroys the object.
 */
using System;
using UnityEngine;

/// <summary>
/// スキルの演出1つ分。対象に置く演出は対象を点滅させ、再生の途中(m_ExecuteRate)で対象へスキルを実行する。
/// 終わると OnNextEvent を呼んで自分を消す。線で消すスキルは線が消し終わるまで待つ。
/// </summary>
public class SkillEffectAnimator : AppAnimationBase
{
	[SerializeField]
	private float m_AnimationTime = 1.0f;
	[SerializeField, Range(0f, 1f)]
	private float m_ExecuteRate = 0.5f;		// スキルを実行する再生率
	[SerializeField]
	private Animator m_Animator = null;

	/// <summary>
	/// 演出が終わった時(実行する演出では実行の後)
	/// </summary>
	public Action OnNextEvent;

	private SkillExecuteTargetBase m_Target;
	private int m_ExecIndex;
	private bool m_IsTargetPositioning;
	private bool m_IsExecuted;
	/// <summary>
	/// True from execution until every line deletion has ended. It holds back TryEnd and marks an
	/// ExecuteCountUp that still needs its matching count down.
	/// </summary>
	private bool m_IsWaitExecuteEnd;
	/// <summary>
	/// Marks an EffectCountUp that still needs its matching EffectCountDown, either in TryEnd or in
	/// OnDestroy.
	/// </summary>
	private bool m_IsEffectCounted;
	private bool m_IsFinished;

	/// <summary>
	/// isTargetPositioning なら対象 execIndex の中心に置いて実行する。そうでなければスキル駒の位置で見せるだけ。
	/// </summary>
	public void SetSkillParam(SkillExecuteTargetBase target, int execIndex, bool isTargetPositioning)
	{
		m_Target = target;
		m_ExecIndex = execIndex;
		m_IsTargetPositioning = isTargetPositioning;
	}

	public void Play()
	{
		m_IsExecuted = false;
		m_IsWaitExecuteEnd = false;
		m_IsFinished = false;
		CanvasOrderList.SetObjectParent(CanvasOrderList.CanvasKind.SkillUsedArea, transform, false);

		Vector3 position = Vector3.zero;
		if (m_Target != null)
		{
			position = m_IsTargetPositioning ? m_Target.GetTargetCenterPosition(m_ExecIndex) : m_Target.GetSkillPieceCenterPosition();
		}
		// The target position is scaled by 0.01 before it becomes the local position.
		// SkillGaugeUpAnimator applies the same factor to board positions.
		transform.localPosition = position * 0.01f;

		if (m_IsTargetPositioning && m_Target != null)
		{
			m_Target.EffectCountUp();
			m_IsEffectCounted = true;
			m_Target.BlinkExecuteTarget(m_ExecIndex);
		}
		if (m_Animator != null)
		{
			m_Animator.enabled = true;
			m_Animator.speed = 1f;
		}
		Play(m_AnimationTime, 1f, 1, 0f);
	}

	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// Execution happens at most once per Play. With the defaults (rate 0.5, 1 s) it fires on
		// the first frame at or past half a second.
		if (m_IsTargetPositioning && !m_IsExecuted && playRate >= m_ExecuteRate)
		{
			ExecuteTarget();
		}
	}

	private void ExecuteTarget()
	{
		m_IsExecuted = true;
		if (m_Target == null)
		{
			return;
		}
		m_Target.ExecuteCountUp();
		m_Target.ExecuteTargets(m_ExecIndex);
		m_IsWaitExecuteEnd = true;
	}

	protected override void OnFinish()
	{
		base.OnFinish();
		// Makes sure a targeted effect always executes before it ends, even if no update saw
		// playRate reach m_ExecuteRate.
		if (m_IsTargetPositioning && !m_IsExecuted)
		{
			ExecuteTarget();
		}
		m_IsFinished = true;
		TryEnd();
	}

	private void Update()
	{
		// The wait happens here rather than in OnFinish so the skill's line deletions, which run
		// on their own objects, finish before the blink is reset. IsAnyPlaying is global, so any
		// running line holds this wait, not only this skill's lines.
		if (m_IsWaitExecuteEnd && !SkillDeleteLineAnimator.IsAnyPlaying)
		{
			m_IsWaitExecuteEnd = false;
			m_Target.ResetBlinkExecuteTarget(m_ExecIndex);
			m_Target.ExecuteCountDown();
			TryEnd();
		}
	}

	/// <summary>
	/// 再生と実行の両方が終わったら次へ進めて消える
	/// </summary>
	private void TryEnd()
	{
		// Both the animation end and the execute wait must be done, and whichever finishes second
		// triggers the end. m_IsFinished is cleared so that a second call cannot end twice.
		if (!m_IsFinished || m_IsWaitExecuteEnd)
		{
			return;
		}
		m_IsFinished = false;
		if (m_IsEffectCounted)
		{
			m_IsEffectCounted = false;
			m_Target.EffectCountDown();
		}
		// OnNextEvent is cleared before it is invoked, so it runs only once even if the callback
		// reaches back into this object.
		Action next = OnNextEvent;
		OnNextEvent = null;
		if (next != null)
		{
			next();
		}
		Destroy(gameObject);
	}

	public override void CancelEvent()
	{
		base.CancelEvent();
		// Dropping OnNextEvent means a canceled effect does not move the chain on when it ends.
		OnNextEvent = null;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// 途中で消えても数え上げは戻す
		if (m_IsWaitExecuteEnd && m_Target != null)
		{
			m_IsWaitExecuteEnd = false;
			m_Target.ExecuteCountDown();
		}
		if (m_IsEffectCounted && m_Target != null)
		{
			m_IsEffectCounted = false;
			m_Target.EffectCountDown();
		}
	}
}
