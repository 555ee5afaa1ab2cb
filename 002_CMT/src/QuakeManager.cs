/*
 * Shakes every registered QuakeObject for QUAKE_TIME. The Quake methods turn on one or both axes
 * and start the SimpleTimer again. Its update callback computes an offset for each active axis and
 * passes it to each node; its stop callback stops each node and clears the axes and phases. Axes
 * stay on until the timer stops, so a horizontal call followed by a vertical one shakes both axes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ボス演出制御クラス
/// </summary>
public class QuakeManager : SingletonMonoBehaviour<QuakeManager> 
{
	/// <summary>
	/// 演出時間
	/// </summary>
	const float QUAKE_TIME = 0.5f;

	/// <summary>
	/// 揺れるピクセル数
	/// </summary>
	const float QUAKE_MAX_POS = 0.01f;// 原点を0ピクセルとしたときの -1 0 +1 の3ピクセル

	/// <summary>
	/// ボス演出地震制御クラスを登録
	/// </summary>
	List<QuakeObject> m_ObjectList = new List<QuakeObject>();

	/// <summary>
	/// 地震演出ベクトル
	/// </summary>
	Vector2 m_QuakeVec = Vector2.zero;

	/// <summary>
	/// 地震演出タイマー
	/// </summary>
	SimpleTimer m_QuakeTimer = new SimpleTimer();

	float m_HorizonPlayTime;

	float m_VerticalPlayTime;


	protected override void Initialize()
	{
		// These callbacks must be hooked before any Quake call starts the timer.
		m_QuakeTimer.OnUpdateEvent = new Action<SimpleTimer>( OnUpdateQuake );
		m_QuakeTimer.OnStopEvent = new Action( OnStopQuake );

		m_HorizonPlayTime = 0;
		m_VerticalPlayTime = 0;
	}

	protected override void Release()
	{
		m_ObjectList.Clear();
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{	
	}

	/// <summary>
	/// 横地震演出実行
	/// </summary>
	public void QuakeHoziron()
	{
		m_QuakeVec.x = QUAKE_MAX_POS;
		m_QuakeTimer.Play( QUAKE_TIME );
	}
	
	/// <summary>
	/// 縦地震演出が設定された時
	/// </summary>
	public void QuakeVertical()
	{
		m_QuakeVec.y = QUAKE_MAX_POS;
		m_QuakeTimer.Play( QUAKE_TIME );
	}
	
	/// <summary>
	/// 縦横地震演出が設定された時
	/// </summary>
	public void Quake()
	{
		m_QuakeVec.x = QUAKE_MAX_POS;
		m_QuakeVec.y = QUAKE_MAX_POS;
		m_QuakeTimer.Play( QUAKE_TIME );
	}

	/// <summary>
	/// 地震演出更新
	/// </summary>
	void OnUpdateQuake( SimpleTimer timer )
	{
		if( timer == null ) {
			return;
		}

		float deltaTime = Time.deltaTime;
		float moveVecX = CalculateQuake( m_QuakeVec.x, deltaTime, ref m_HorizonPlayTime );
		float moveVecY = CalculateQuake( m_QuakeVec.y, deltaTime, ref m_VerticalPlayTime );

		// 地震更新
		for( int i = m_ObjectList.Count - 1; i >= 0; i-- )
		{
			// Walking from the end keeps indexes valid if a node leaves the list during its call.
			m_ObjectList[ i ].Quake( moveVecX, moveVecY );
		}
	}

	float CalculateQuake( float vec, float deltaTime, ref float playTime )
	{
		// An axis that is off yields 0 and keeps its phase.
		if( vec <= 0 ) {
			return 0;
		}

		// The phase wraps within QUAKE_TIME; for example, 0.45 + 0.1 becomes 0.05, giving playRate
		// 0.1.
		playTime += deltaTime;
		if( playTime >= QUAKE_TIME ) {
			playTime -= QUAKE_TIME;
		}
		// The result is scaled by QUAKE_MAX_POS rather than vec, so its magnitude never exceeds
		// 0.01.
		float playRate = ( playTime / QUAKE_TIME );
		
		// SinCurveのグラフになるように、計算
		return Mathf.Sin( playRate * 360 * Mathf.PI ) * QUAKE_MAX_POS;
	}

	/// <summary>
	/// 地震演出終了
	/// </summary>
	void OnStopQuake()
	{
		// 地震演出停止
		for( int i = m_ObjectList.Count - 1; i >= 0; i-- )
		{
			m_ObjectList[ i ].Stop();
		}

		m_QuakeVec = Vector2.zero;

		m_HorizonPlayTime = 0;
		m_VerticalPlayTime = 0;
	}

	/// <summary>
	/// アニメーション制御ノードの追加
	/// </summary>
	public void AddNode( QuakeObject node )
	{
		// Duplicate registrations are ignored, so each node is shaken once per update.
		if( m_ObjectList.Contains( node ) )
		{
			return;
		}
		m_ObjectList.Add( node );
	}
	
	/// <summary>
	/// アニメーション制御ノードの削除
	/// </summary>
	public void RemoveNode( QuakeObject node )
	{
		if( m_ObjectList.Contains( node ) ) {
			m_ObjectList.Remove( node );
		}
	}
}
