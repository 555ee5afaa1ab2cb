/*
 * Drives a piece bounce through a Mecanim Animator. Play loops without end, and the first update
 * starts the default state with isBound set. Stop, also reached through OnCallbackBoundEnd,
 * rewinds, freezes and disables the Animator and resets the local transform. m_IsPlaying ensures
 * the Animator is started only once per play.
 */
using UnityEngine;

/// <summary>
/// ピース跳ね返りアニメーション制御クラス
/// </summary>
public class PieceBoundAnimator : AppAnimationBase
{
	[SerializeField]
	protected Animator m_Animator;	// ピース跳ね返りはMecanimで制御される物がある

	protected Transform m_Transform;

	protected const string	DEFAULT_STATE = "Piece";	// ステートマシンで使用しているデフォルトのステート名

	protected bool m_IsPlaying;

	void Awake()
	{
		m_Transform = gameObject.transform;
	}

	void Start()
	{
		if( m_Animator != null ) {
			// Keeps the Animator off until a play has begun.
			m_Animator.enabled = m_IsPlaying;
		}
	}

	/// <summary>
	/// アニメーション停止
	/// </summary>
	public override void	Stop()
	{
		if( m_Animator != null && m_IsPlaying ) {
			m_Animator.SetBool( "isBound", false );
			
			// ステートをデフォルトに戻す
			m_Animator.Play( DEFAULT_STATE, 0, 0 );	// ステート再生開始
			// Rewound to frame 0 and frozen so the disabled Animator holds the rest pose.
			m_Animator.speed = 0;
			
			m_Animator.enabled = false;
		}

		if( m_Transform != null ) {
			m_Transform.localPosition = Vector3.zero;
			m_Transform.localScale = Vector3.one;
		}

		m_IsPlaying = false;

		base.Stop();
	}
	
	/// <summary>
	/// 演出表示
	/// </summary>
	public	void	Play()
	{
		Play( 1, 1, -1, 0.0f );
	}

	/// <summary>
	/// アニメーション更新
	/// </summary>
	protected override void	UpdateAnimation( float deltaTime, float playRate )
	{
		// Only the first update after a stop starts the Animator, using the current play speed.
		if( !m_IsPlaying && m_Animator != null ) {
			m_Animator.enabled = true;
			m_Animator.speed = m_PlaySpeed;

			m_Animator.Play( DEFAULT_STATE, 0, 0 );	// ステート再生開始

			m_Animator.SetBool( "isBound", true );

			m_IsPlaying = true;
		}
	}
	
	/// <summary>
	/// 演出終了時コールバック
	/// </summary>
	public	virtual void	OnCallbackBoundEnd()
	{
		this.Stop();
	}
}
