/*
 * Moves one target, either a Transform or an AppRenderer, in a straight line from start to target
 * over a given time, then calls the callback through OnStopEvent. Setting one kind of target
 * clears the other. Positions are in renderer units; a Transform gets them divided by
 * POSITION_COEFFICIENT, so (200,100) becomes local (2,1), and GetTargetPosition multiplies back.
 */
using UnityEngine;
using System;

/// <summary>
/// ピース移動アニメーション制御クラス
/// </summary>
public class PuzzleMoveAnimator : AppAnimationBase
{
	protected Transform			m_TargetTransform;
	protected AppRenderer		m_TargetRenderer;

	protected float	POSITION_COEFFICIENT = 100f;

	protected Vector2 m_startPosition = Vector2.zero;
	protected Vector2 m_distance = Vector2.zero;

	public void SetTarget( Transform t ) 
	{
		m_TargetTransform = t;
		m_TargetRenderer = null;
	}
	
	public void SetTarget( AppRenderer t ) 
	{
		m_TargetRenderer = t;
		m_TargetTransform = null;
	}

	protected virtual void UpdateTargetPosition( Vector3 position ) 
	{
		if( m_TargetTransform != null ) {
			m_TargetTransform.localPosition = position / POSITION_COEFFICIENT;
		}

		if( m_TargetRenderer != null ) {
			m_TargetRenderer.SetLocalPosition( position );
		}
	}

	/// <summary>
	/// World positions are passed through without the coefficient.
	/// </summary>
	protected virtual void UpdateTargetWorldPosition( Vector3 position ) 
	{
		if( m_TargetTransform != null ) {
			m_TargetTransform.position = position;
		}

		if( m_TargetRenderer != null ) {
			m_TargetRenderer.SetWorldPosition( position );
		}
	}

	protected Vector3 GetTargetPosition() 
	{
		if( m_TargetTransform != null ) {
			return m_TargetTransform.localPosition * POSITION_COEFFICIENT;
		}

		if( m_TargetRenderer != null ) {
			return m_TargetRenderer.GetLocalPosition();
		}

		// With no target set, the position is zero.
		return Vector3.zero;
	}

	/// <summary>
	/// 移動開始
	/// </summary>
	public void MoveByTime( Vector2 startPos, Vector2 targetPos, float time, Action callback = null ) 
	{
		// Negative time is treated as zero.
		if( time < 0 ) {
			time = 0;
		}

		m_startPosition = startPos;
		m_distance = targetPos - m_startPosition;
		// Places the target at the start at once, before the first update.
		UpdateTargetPosition( startPos );
			
		OnStopEvent = callback;

		// A single loop with no delay.
		Play( time, 1, 1, 0 );
	}
	
	/// <summary>
	/// 移動更新
	/// </summary>
	protected override void UpdateAnimation( float deltaTime, float playRate )
	{
		// Linear path: playRate 0.5 puts the target at the midpoint.
		Vector2 pos = m_startPosition + m_distance * playRate;
		UpdateTargetPosition( pos );
	}
}
