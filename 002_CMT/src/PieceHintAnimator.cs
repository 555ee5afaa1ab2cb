/*
 * Highlights a hinted piece by swapping its material, pulsing its gray level and nudging it along
 * moveVec in an endless loop. Stop restores the material, white colour and position. The first
 * loop waits delayTime1. OnResetDelay is hooked to the base's frame-end event; it switches the
 * delay to delayTime2 and restarts the play time.
 */
using UnityEngine;
using System;

/// <summary>
/// ピースヒントアニメーション制御クラス
/// </summary>
public class PieceHintAnimator : AppAnimationBase
{
	BasePiece m_Target;
	Transform m_Transform;
	Vector2 m_MoveVector;
	float m_BackupDelayTime;

	void Awake()
	{
		// The renderer belongs to the parent piece, so this component must sit under a BasePiece.
		m_Target = gameObject.GetComponentInParent<BasePiece>();
		m_Transform = gameObject.transform;
	}

	public void Play( Material material, Vector2 moveVec, float totalTime, float delayTime1, float delayTime2 ) 
	{
		if( m_Target != null && m_Target.PieceRenderer != null ) {
			m_Target.PieceRenderer.SetMaterial( material );
			m_Target.PieceRenderer.SetColor( Color.gray );
			m_Target.PieceRenderer.ForcedUpdate();
		}

		m_MoveVector = moveVec;
		m_BackupDelayTime = delayTime2;
		OnFrameEndEvent = new Action( OnResetDelay );
		
		Play( totalTime, 1, -1, delayTime1 );
	}

	protected override void UpdateAnimation( float deltaTime, float playRate ) 
	{
		if( m_Target == null || m_Target.PieceRenderer == null ) {
			return;
		}

		// Folding the upper half onto the lower makes two pulses per loop. For example, playRate
		// 0.75 becomes 0.25, sin gives 1, so gray is 0.7 and the offset is the full moveVec.
		if( playRate >= 0.5f ) {
			playRate -= 0.5f;
		}

		playRate = Mathf.Sin( playRate * 2f * Mathf.PI );
		
		float color = 0.5f + playRate * 0.2f;	// 0.3f ~ 0.7f
		
		m_Target.PieceRenderer.SetColor( new Color( color, color, color ) );

		if( m_Transform != null ) {
			m_Transform.localPosition = m_MoveVector * playRate;
		}
	}

	public override void Stop() 
	{
		if( m_Target != null && m_Target.PieceRenderer != null ) {
			m_Target.PieceRenderer.ReSetMaterial();
			m_Target.PieceRenderer.SetColor( Color.white );
			m_Target.PieceRenderer.ForcedUpdate();
		}

		if( m_Transform != null ) {
			m_Transform.localPosition = Vector3.zero;
		}

		base.Stop();
	}

	void OnResetDelay() 
	{
		m_DelayTime = m_BackupDelayTime;
		m_PlayTime = 0f;
	}
}
