/*
 * Plays one Animator state on top of AppAnimationBase's timing. Play works out one loop's length
 * and passes it to base.Play with the speed, loop count and delay. It then starts the state at
 * once or marks it pending. Execute advances the base timer and starts a pending state once the
 * inherited delay reaches zero. Pause and Resume copy the base play state onto Animator.speed.
 */
using UnityEngine;

/// <summary>
/// Animator のステートを再生するアニメーション
/// m_PlayStateNames[stateIndex] のステートを再生し、その長さ (取れなければ m_DefaultStateTime 秒) を1回分として
/// AppAnimationBase の時間管理で loopCount 回まわして終わる (OnStopEvent)。
/// </summary>
public class MecanimAnimation : AppAnimationBase
{
	[SerializeField]
	protected Animator	m_Animator			= null;		// 再生するアニメーター (nullなら同じオブジェクトから)
	[SerializeField]
	protected string[]	m_PlayStateNames	= null;		// 再生するステート名
	[SerializeField]
	private float		m_DefaultStateTime	= 1f;		// ステートの長さが分からない時の1回の時間

	protected int		m_PlayStateIndex	= -1;		// 再生中のステート
	private float		m_StartTime			= 0f;		// 開始位置 (0〜1)
	private bool		m_IsStatePending	= false;	// 待ち時間の後にステートを再生する

	protected virtual void Awake()
	{
		if (m_Animator == null)
		{
			m_Animator = GetComponent<Animator>();
		}
	}

	/// <summary>
	/// stateIndex 番目のステートを再生する
	/// </summary>
	/// <param name="playSpeed">再生速度 (負ならそのまま1倍)</param>
	/// <param name="loopCount">再生回数 (負ならずっと)</param>
	/// <param name="delayTime">再生開始までの待ち時間</param>
	/// <param name="startTime">ステートの開始位置 (0〜1)</param>
	public void Play(int stateIndex = 0, float playSpeed = -1f, int loopCount = 1, float delayTime = 0f, float startTime = 0f)
	{
		// A negative speed means 1x. Zero passes through and freezes playback.
		float speed = (playSpeed < 0f) ? 1f : playSpeed;

		m_PlayStateIndex	= stateIndex;
		// For example, a startTime of 1.5 becomes 1, the end of the state.
		m_StartTime			= Mathf.Clamp01(startTime);

		// The target state has not started yet, so this usually falls back to m_DefaultStateTime
		// unless the Animator is already in that state.
		float length = GetStateLength();
		base.Play(length, speed, loopCount, delayTime);
		// Written after base.Play, so this offset is the last value set. A length of 2 and a
		// startTime of 0.25 give 0.5.
		m_PlayTime = length * m_StartTime;

		// Set before the immediate start, which clears it again, so both paths leave the flag
		// consistent.
		m_IsStatePending = true;
		if (delayTime <= 0f)
		{
			StartState();
		}
	}

	public override void Execute(float deltaTime)
	{
		// The base runs first, so the delay countdown for this frame is counted before the pending
		// check.
		base.Execute(deltaTime);

		// 待ち時間が明けたらステートを再生
		if (m_IsStatePending && m_IsPlay && m_DelayTime <= 0f)
		{
			StartState();
		}
	}

	public override void Pause()
	{
		base.Pause();
		// An Animator speed of 0 holds the current frame while the base timer is paused.
		SetAnimatorSpeed(0f);
	}

	public override void Resume()
	{
		base.Resume();
		SetAnimatorSpeed(m_PlaySpeed);
	}

	/// <summary>
	/// アニメーターの再生速度
	/// </summary>
	protected virtual void SetAnimatorSpeed(float speed)
	{
		if (m_Animator != null)
		{
			m_Animator.speed = speed;
		}
	}

	/// <summary>
	/// 毎フレーム: アニメーターがステートの長さを持っていればそれを1回の時間にする
	/// </summary>
	protected override void UpdateAnimation(float deltaTime, float playRate)
	{
		// While pending, the Animator is still in another state, so the length from Play is kept.
		if (m_IsStatePending)
		{
			return;
		}
		float length = GetStateLength();
		// Example: the target state reports 1.2 seconds, so m_TotalTime becomes 1.2. The guard
		// only matters if m_DefaultStateTime is zero or below.
		if (length > 0f)
		{
			m_TotalTime = length;
		}
	}

	private void StartState()
	{
		m_IsStatePending = false;

		// The flag is cleared even without an Animator, so Execute does not retry every frame.
		if (m_Animator == null)
		{
			return;
		}

		SetAnimatorSpeed(m_PlaySpeed);

		string stateName = GetStateName(m_PlayStateIndex);
		if (stateName != null)
		{
			// Plays on layer 0 from normalized time m_StartTime.
			m_Animator.Play(stateName, 0, m_StartTime);
		}
	}

	private string GetStateName(int stateIndex)
	{
		// An index outside the array gives null, so no state plays and the default length is used.
		if (m_PlayStateNames == null || stateIndex < 0 || stateIndex >= m_PlayStateNames.Length)
		{
			return null;
		}
		return m_PlayStateNames[stateIndex];
	}

	/// <summary>
	/// 再生するステートの1回の長さ
	/// </summary>
	private float GetStateLength()
	{
		string stateName = GetStateName(m_PlayStateIndex);
		if (m_Animator != null && stateName != null)
		{
			AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
			// The name check keeps the length of whichever state is currently playing, for example
			// the previous state before Play takes effect, from being used.
			if (info.IsName(stateName) && info.length > 0f)
			{
				return info.length;
			}
		}
		return m_DefaultStateTime;
	}
}
