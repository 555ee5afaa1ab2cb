/*
 * Drives popup open and close through an Animator integer parameter named status, set to 1 for the
 * open state and 0 for the closed one. Play only changes the parameter and stores the end
 * callback, which animation events later fire through OnOpenEnd or OnCloseEnd. FastPlay jumps
 * straight to the end of the target state and calls the callback at once. Without a target window
 * or an Animator, both methods call the callback immediately. The per-frame update hooks do
 * nothing.
 */
using UnityEngine;

public class PopupMecanimAnimation : PopupAnimationBase
{
	[SerializeField]
	private		Animator		m_Animator			= null;
	
	
	private		const string	CLOSE_STATE			= "None";
	private		const int		CLOSE_STATE_ID		= 0;
	private		const string	OPEN_STATE			= "IDLE";
	private		const int		OPEN_STATE_ID		= 1;

	//////////////////////////////////////////////////////////////////////
	//	最初の初期化
	//////////////////////////////////////////////////////////////////////
	// Use this for initialization
	protected override void Awake () 
	{
		base.Awake();
	}

	//////////////////////////////////////////////////////////////////////
	// 全体、閉じるか開くかアニメーションを一気に終わらせる。
	//////////////////////////////////////////////////////////////////////
	public override void FastPlay( bool isOpen, System.Action cbAnimationEnd )
	{
		if( m_TargetWindow == null )
		{
			if( cbAnimationEnd != null )
			{
				cbAnimationEnd();
			}
			return;
		}
		
		// A fast play skips the end animation events, so the end callback runs directly once the
		// final pose is set.
		OnAnimationEnd = null;
		m_IsOpen = isOpen;
		
		if( m_Animator == null )
		{
			if( cbAnimationEnd != null )
			{
				cbAnimationEnd();
			}
			return;
		}
		
		if( isOpen )
		{
			m_Animator.SetInteger("status", OPEN_STATE_ID);
			// Play with normalized time 1 on layer 0 places the animator at the end of the state
			// within the same call.
			m_Animator.Play(OPEN_STATE, 0, 1f);
		}
		else
		{
			m_Animator.SetInteger("status",CLOSE_STATE_ID);
			m_Animator.Play(CLOSE_STATE, 0, 1f);
		}
		if( cbAnimationEnd != null )
		{
			cbAnimationEnd();
		}
	}
	
	//////////////////////////////////////////////////////////////////////
	// 閉じるか開くかどっちかのアニメーションを行う。
	//////////////////////////////////////////////////////////////////////
	public override void Play( bool isOpen, System.Action cbAnimationEnd )
	{
		if( m_TargetWindow == null )
		{
			if( cbAnimationEnd != null )
			{
				cbAnimationEnd();
			}
			return;
		}
		
		// The callback is kept so that OnOpenEnd or OnCloseEnd can call it when the animation
		// event fires.
		OnAnimationEnd = cbAnimationEnd;
		m_IsOpen = isOpen;
		
		if( m_Animator == null )
		{
			if( cbAnimationEnd != null )
			{
				cbAnimationEnd();
			}
			return;
		}
		
		if( isOpen )
		{
			// When the parameter already holds the target value, no transition runs and no end
			// event comes, so the callback is called here instead.
			if( m_Animator.GetInteger("status") != OPEN_STATE_ID )
			{
				m_Animator.SetInteger("status", OPEN_STATE_ID);
			}
			else if( cbAnimationEnd != null )
			{
				cbAnimationEnd();
			}
		}
		else
		{
			if( m_Animator.GetInteger("status") != CLOSE_STATE_ID )
			{
				m_Animator.SetInteger("status",CLOSE_STATE_ID);
			}
			else if( cbAnimationEnd != null )
			{
				cbAnimationEnd();
			}
		}
	}
	
	//////////////////////////////////////////////////////////////////////
	// 開くアニメーションを行う
	//////////////////////////////////////////////////////////////////////
	protected override	void UpdateOpenAnimation( float rate )
	{
		// Animationが終了したイベントを叩くAnimation以外はMecanim以外のクラスを新規で作成
	}
	
	/// <summary>
	/// この関数は終了アニメーションの１フレーム目に設定しています
	/// </summary>
	public void OnOpenEnd()
	{
		// ウィンドウが終了したことを通知
		if( OnAnimationEnd != null)
		{
			OnAnimationEnd();
		}
	}
	
	//////////////////////////////////////////////////////////////////////
	// 閉じるアニメーションを行う
	//////////////////////////////////////////////////////////////////////
	protected override	void UpdateCloseAnimation( float rate )
	{
		// Animationが終了したイベントを叩くAnimation以外はMecanim以外のクラスを新規で作成
	}
	
	/// <summary>
	/// この関数は終了アニメーションの１フレーム目に設定しています
	/// </summary>
	public void OnCloseEnd()
	{
		// ウィンドウが終了したことを通知
		if( OnAnimationEnd != null)
		{
			OnAnimationEnd();
		}
	}
}
