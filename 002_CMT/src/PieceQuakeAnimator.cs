/*
 * Shakes a piece using one of two curves: PlayBombQuake slides it along a direction, and
 * PlayWaitMatchQuake rocks it about z. Both set m_ExecCurve, the vector and the mode before Play,
 * which UpdateAnimation relies on because it evaluates m_ExecCurve. Stop clears the curve and
 * resets position and rotation.
 */
using UnityEngine;

/// <summary>
/// ピース接続地震演出クラス
/// </summary>
public class PieceQuakeAnimator : AppAnimationBase {
	// 再生速度
	const float QUAKE_PLAY_SPEED = 0.5f;
	// 再生時間
	const	float	QUAKE_PLAY_TIME = 0.25f;

	protected Transform m_Transform;

	protected Vector2 m_Vec = Vector2.zero;

	[SerializeField]
	protected AnimationCurve m_Curve;
	[SerializeField]
	protected AnimationCurve m_WaitMatchCurve;
	protected AnimationCurve m_ExecCurve;

	bool m_AngleQuake;

	void Awake() 
	{
		m_Transform = gameObject.transform;
	}

	/// <summary>
	/// アニメーション停止
	/// </summary>
	public	override void Stop() 
	{
		if( m_Transform != null ) {
			m_Transform.localPosition = Vector3.zero;
			m_Transform.localEulerAngles = Vector3.zero;
		}
		m_ExecCurve = null;

		base.Stop();
	}

	/// <summary>
	/// 爆発地震演出表示
	/// </summary>
	public void PlayBombQuake( Vector2 vec, int loopCount, float delayTime, int subPer ) {
		// Keeps the divisor below positive.
		if( subPer <= 0 ) {
			subPer = 1;
		}

		m_ExecCurve = m_Curve;
		// Length is 0.16 / (2*subPer): subPer 1 gives 0.08, and subPer 4 gives 0.02.
		m_Vec = vec.normalized * 0.01f * 16f / ( subPer * 2 );
		m_AngleQuake = false;

		Play( QUAKE_PLAY_TIME, 1, loopCount, delayTime * 0.5f );
	}

	/// <summary>
	/// マッチ待機演出
	/// </summary>
	public void	PlayWaitMatchQuake( int index, int loopCount = -1 ) {
		// Even indexes tilt one way and odd ones the other, so neighbours rock in opposite
		// directions.
		float sign = ( ( index & 1 ) == 0 )? 1f : -1f;
		
		m_ExecCurve = m_WaitMatchCurve;
		m_Vec = new Vector2( sign, 0 );
		m_AngleQuake = true;
		
		Play( QUAKE_PLAY_TIME, 1, loopCount, 0 );
	}

	/// <summary>
	/// アニメーション更新
	/// </summary>
	protected	override void UpdateAnimation( float deltaTime, float playRate ) {
		if( m_Transform == null ) {
			return;
		}

		float curveValue = m_ExecCurve.Evaluate( playRate );
		
		if( m_AngleQuake ) {
			Vector3 euler = m_Transform.localEulerAngles;
			// m_Vec.x is ±1 here, so the curve value is the tilt in degrees.
			euler.z = m_Vec.x * curveValue;
			m_Transform.localEulerAngles = euler;
		} else {
			Vector3 vec = m_Transform.localPosition;

			vec.x = m_Vec.x * curveValue;
			vec.y = m_Vec.y * curveValue;

			m_Transform.localPosition = vec;
		}
	}
}
