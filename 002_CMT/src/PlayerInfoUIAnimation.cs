/*
 * Drives the player-info UI Animator and exposes the serialized targets and viewers it holds. The
 * static instance points at the most recent instance to wake, and Awake parents that instance to
 * the SystemWindow canvas. PlayAndDestroy chains the stop event to Play, so a finished animation
 * removes the whole object.
 */
using UnityEngine;
using System;
/// <summary>
/// プレイヤー情報のUIを制御しているスクリプト
/// </summary>
public class PlayerInfoUIAnimation : MecanimAnimation
{
    [SerializeField]
    protected Transform m_LifeGetTarget;
	public Transform LifeGetTarget { get { return m_LifeGetTarget; } }

    [SerializeField]
    protected Transform m_CoinGetTarget;
	public Transform CoinGetTarget { get { return m_CoinGetTarget; } }

    [SerializeField]
    protected LifeTextViewer m_LifeTextViewer;
	public LifeTextViewer LifeTextViewer { get { return m_LifeTextViewer; } }

    [SerializeField]
    protected LifeRecoverTimeViewer m_LifeRecoverTimeViewer;
	public LifeRecoverTimeViewer LifeRecoverTimeViewer { get { return m_LifeRecoverTimeViewer; } }

    [SerializeField]
    protected PecosViewer m_PecosViewer;
	public PecosViewer PecosViewer { get { return m_PecosViewer; } }
    public static PlayerInfoUIAnimation instance = null;

	protected override void Awake()
	{
		instance = this;
		base.Awake();

		CanvasOrderList.SetObjectParent( CanvasOrderList.CanvasKind.SystemWindow , gameObject.transform , false );
	}

	protected override void OnDestroy()
    {
		// A newer instance may already have replaced the static reference, and only this
		// instance's own reference is cleared.
		if( instance == this )
		{
			instance = null;
		}
		base.OnDestroy();
    }
    
    protected override void SetAnimatorSpeed(float speed)
    {
        if (m_Animator != null)
        {
            // At speed 0 or below the Animator is switched off entirely, not just slowed.
            m_Animator.enabled = (speed > 0f);
        }
            
        base.SetAnimatorSpeed(speed);
    }

	public bool IsEndAnimation( int stateIndex )
	{
		// Both a normalized time at or past 1 and one exactly at 0 count as ended, but only when
		// m_PlayTime is non-zero. With normalizedTime 0 and m_PlayTime 0, the result is false.
		if( m_Animator.GetCurrentAnimatorStateInfo (stateIndex).normalizedTime >= 1 || 
			m_Animator.GetCurrentAnimatorStateInfo (stateIndex).normalizedTime == 0)   
		{
			if( m_PlayTime != 0 )
			{
				return true;
			}
		}
		return false;
	}

	public void PlayAndDestroy( int stateIndex , int loopCount = -1 )
    {
		// The stop handler is registered before Play so it is in place when playback stops.
		SetStopEvent(()=>{
			Destroy(this.gameObject);
		});
        Play(stateIndex, -1,loopCount, 0, 0 );
    }

	public void SetStopEvent( System.Action callBack )
	{
		// The callback is assigned, not added, so any handler set earlier is replaced.
		OnStopEvent = null;
		OnStopEvent = callBack;
	}
}
