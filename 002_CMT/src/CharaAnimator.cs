/*
 * Controls character motion: a base class keeps a root object, its default local position and
 * scale, and stop and loop callbacks. A Mecanim subclass maps each MotionKind to an Animator
 * integer parameter. Initialize reparents the root, restores the defaults and registers animation
 * events. The subclass places an event at the end of every clip, so each loop raises OnLoopEvent,
 * and Stop freezes the Animator and raises OnStopEvent.
 */
using UnityEngine;
using System;

/// <summary>
/// キャラアニメーター ; 基底
/// </summary>
public abstract class CharaAnimator : MonoBehaviour {
	/// <summary>
	/// The numeric values are sent as-is to the Animator's "status" parameter.
	/// </summary>
	public enum MotionKind {
		None = -1,	// 無し
		Idle = 0,	// 待機
		Combo,		// 攻撃
		Clear,		// 勝利
		GameOver,	// 敗北
		Max,
	}

	protected GameObject m_RootObject;
	protected Vector3 m_DefaultPosition;
	protected Vector3 m_DefaultScale;
	protected MotionKind m_CurrentMotion = MotionKind.None;

	/// <summary>
	/// Falls back to this object's transform while no root is set.
	/// </summary>
	protected Transform RootTrans {
		get {
			if(m_RootObject != null) {
				return m_RootObject.transform;
			}
			return gameObject.transform;
		}
	}

	/// <summary>
	/// Captures the defaults that Initialize later restores.
	/// </summary>
	protected virtual void Awake() {
		m_DefaultPosition = this.gameObject.transform.localPosition;
		m_DefaultScale = this.gameObject.transform.localScale;
	}

	public virtual void Initialize(Transform parent) {
		if (parent != null)
		{
			RootTrans.SetParent( parent, false );
		}
		RootTrans.localPosition = m_DefaultPosition;
		RootTrans.localScale = m_DefaultScale;
		RegisterEvent();
	}

	public void SetRootObject(GameObject rootObject) {
		m_RootObject = rootObject;
		if(m_RootObject == null) {
			m_RootObject = this.gameObject;
		}
	}

	public void SetDefault(Vector3 position, Vector3 scale) {
		m_DefaultPosition = position;
		m_DefaultScale = scale;
		RootTrans.localPosition = m_DefaultPosition;
		RootTrans.localScale = m_DefaultScale;
	}

	/// <summary>
	/// Destroys the root when one is set, otherwise this object; the root reference is cleared
	/// either way.
	/// </summary>
	public virtual void SelfDestroy() {
		if(m_RootObject != null) {
			Destroy(m_RootObject);
		}else {
			Destroy(gameObject);
		}
		m_RootObject = null;
	}
	
	public System.Action OnLoopEvent;
	public System.Action OnStopEvent;

	/// <summary>
	/// キャラクターの状態を反映する
	/// </summary>
	/// <param name="kind">モーションの種類</param>
	public abstract void Play(MotionKind kind);

	/// <summary>
	/// キャラクターの状態を静止状態にする
	/// </summary>
	public abstract void Stop();

	protected abstract void RegisterEvent();

	protected virtual void OnStopFromAnimator() {
		m_CurrentMotion = MotionKind.None;
		if(OnStopEvent != null) {
			OnStopEvent();
		}
	}
	protected virtual void OnLoopFromAnimator() {
		if(OnLoopEvent != null) {
			OnLoopEvent();
		}
	}
}

/// <summary>
/// キャラアニメーター ; Mecanim 版
/// </summary>
public class CharaMecanimAnimator : CharaAnimator {

	private Animator m_Animator;

	/// <summary>
	/// Looks up the Animator and rebinds it once, on first access.
	/// </summary>
	private Animator ThisAnimator {
		get {
			if(m_Animator == null) {
				m_Animator = this.gameObject.GetComponent<Animator>();
				if(m_Animator != null) {
					m_Animator.Rebind();
				}
			}
			return m_Animator;
		}
	}
 
	/// <summary>
	/// Starts frozen, which also fires OnStopEvent.
	/// </summary>
	public override void Initialize(Transform parent) {
		base.Initialize(parent);
		this.Stop();
	}

	// キャラクターの状態を更新する
	public override void Play(MotionKind kind) {
		// Repeating the current motion is ignored; Stop resets it to None so the same motion can
		// play again. The motion is recorded even when there is no Animator.
		if (m_CurrentMotion == kind)
		{
			return;
		}

		m_CurrentMotion = kind;
		
		if(ThisAnimator == null) {
			return;
		}

		// Undoes the zero speed set by Stop.
		m_Animator.speed = 1.0f;
		m_Animator.SetInteger("status", (int)kind);
	}
	// キャラクターの状態を静止状態にする
	public override void Stop() {
		if(ThisAnimator == null) {
			return;
		}

		// Freezes on the current frame without changing the motion state.
		m_Animator.speed = 0.0f;

		// 再生停止の時点で動作完了なイベントを呼ぶように変更
		OnStopFromAnimator();
	}

	protected override void RegisterEvent() {
		if(ThisAnimator == null) {
			return;
		}
		
		RuntimeAnimatorController ac = m_Animator.runtimeAnimatorController;
		// The method name is taken from a delegate, so the event stays tied to that method's name.
		string funcName = ((Action<string>)OnLoopFromMecanim).Method.Name;
		foreach(AnimationClip clip in ac.animationClips) {
			AnimationEvent e = new AnimationEvent();
			e.functionName = funcName;
			e.stringParameter = clip.name;
			// Fires at each clip's end; every call appends one more event per clip.
			e.time = clip.length;
			clip.AddEvent(e);
		}
	}

	// ループするごとに呼ばれる
	void OnLoopFromMecanim(string clipName) {
		OnLoopFromAnimator();
	}
}
