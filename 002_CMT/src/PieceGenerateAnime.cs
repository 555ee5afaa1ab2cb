/*
 * Timing-only animation: Play runs the base timer for m_AnimationTime and each update does
 * nothing. The getters let callers schedule the effect length and the moment to show the piece.
 */
using UnityEngine;

public class PieceGenerateAnime : AppAnimationBase
{
	[SerializeField]
	[Header("エフェクト再生sec")]
	float m_AnimationTime = 1f;
	
	[SerializeField]
	[Header("コマ表示sec")]
	float m_PieceShowTime = 1f;

	public float GetAnimeSec() 
	{
		return m_AnimationTime;
	}

	public float	GetPieceShowTime() {
		return m_PieceShowTime;
	}

	/// <summary>
	/// 演出表示
	/// </summary>
	public void Play( float speed = 1f, int loopCount = -1, float delayTime = 0f ) 
	{
		base.Play( m_AnimationTime, speed, loopCount, delayTime );
	}

	/// <summary>
	/// アニメーション更新
	/// </summary>
	protected override void UpdateAnimation( float deltaTime, float playRate )  
	{
		// 処理無し
	}
}
